/*
 * Merges keyboard bindings, the Bluetooth pad and values set from code into named input actions.
 * On "onLocalisationLoaded" it reads each action's bindings from the KeyBindings localisation
 * node, builds the pad from the "bluetooth" binding, registers itself, and adds a tick relay so
 * each TICK message runs update. Each getter is true while that action's override is set or any
 * bound key is held or was pressed this frame. Each setter writes the override, and the pad drives
 * the overrides through those setters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DeepThought;

[ObjectFactory("UserInputFacade")]
public class UserInputFacade : Neuron {
	
	/// <summary>
	/// Each action maps to its '|'-separated Unity key names.
	/// </summary>
	private Dictionary<string, string[]> _keys = new Dictionary<string, string[]>();
	
	/// <summary>
	/// Held and pressed properties for the same action write one shared override, so setting
	/// leftPressed also makes left read true.
	/// </summary>
	private Dictionary<string, bool> _keyOverrides = new Dictionary<string, bool>();

    private Vector3 _movementOverride = new Vector3();
    private Vector3 _aimOverride = new Vector3();
	
	private LocalisationNode _keybindings;
	
	private BluetoothController _bluetoothController;
	private bool _bluetoothActive;
	
	public UserInputFacade (Neuron parent, CreationParameters parameters) : base(parent, parameters){
		
	}
	
	public override void onMessage (Neuron messageItem, Neuron resultItem)
	{
		string messageName = messageItem.getName();
		switch(messageName)
		{
		case "onLocalisationLoaded":
			
			initialise();
			
			break;
		case TICK_STRING:
			
			update();
            
			break;
		}
	}
	
	private void initialise()
	{
		_keybindings = Facades<LocalisationFacade>.Instance.GetNode("KeyBindings");
		
		AddKey("left");
		AddKey("right");
		AddKey(UP_STRING);
		AddKey(DOWN_STRING);
		AddKey("fire");
        AddKey("autoFire");
		AddKey("melee");
        AddKey("toggleWeapon");
        AddKey("itemMenu");
        AddKey("select");
        AddKey("back");

		// The pad's buttons in BluetoothController's order, each a press char then a release char.
		_bluetoothController = new BluetoothController(_keybindings.GetStringOrEmpty("bluetooth").Split(new char[]{'|'}));

        Facades<UserInputFacade>.Register(this);

		Neuron tickRelayList = Facades<DeepThoughtRoot>.Instance.GetTickRelayList();
		// The relay is placed in the root's tick relay list and targets this node, which is how
		// TICK messages reach update.
		Relay tickRelay = Extensions.CreateNode(getName() + "_relay", "relay", tickRelayList, string.Empty) as Relay;
		tickRelay.SetTarget(this);
	}
	
	private void update()
	{
		_bluetoothController.Update();
		// While the pad is active it drives the overrides each tick; the tick it goes inactive clears them.
		if (_bluetoothController.isActive || _bluetoothActive)
		{
			_bluetoothActive = _bluetoothController.isActive;
			up = _bluetoothActive && _bluetoothController.upKeyDown;
			down = _bluetoothActive && _bluetoothController.downKeyDown;
			left = _bluetoothActive && _bluetoothController.leftKeyDown;
			right = _bluetoothActive && _bluetoothController.rightKeyDown;
			fire = _bluetoothActive && _bluetoothController.aKeyDown;
			melee = _bluetoothActive && _bluetoothController.bKeyDown;
			// Select and back use the pad's one-frame press flags, so they stay on for only a
			// single tick.
			select = _bluetoothActive && _bluetoothController.selectKeyPress;
			back = _bluetoothActive && _bluetoothController.startKeyPress;
		}
	}
	
	private void AddKey(string key)
	{
		string bindings = _keybindings.GetStringOrEmpty(key);
		string fallbackBindings = _keybindings.GetStringOrEmpty(key, "EN_UK");
		
		// An empty binding for the current language falls back to the EN_UK binding. Each key may
		// be added only once, because Dictionary.Add throws on a duplicate.
		List<string> kb = new List<string>((bindings == null || bindings.Length == 0 ? fallbackBindings : bindings).Split(new char[]{'|'}));
		
		_keys.Add(key, kb.ToArray());
		_keyOverrides.Add(key, false);
	}
	
	private bool KeyHeld(string key)
	{
		// An override makes KeyHeld return true on every tick it stays set, and KeyPressed
		// likewise, not just on the first tick.
		if (_keyOverrides[key]) return true;
		foreach (string binding in _keys[key])
		{
			if (Input.GetKey(binding))
			{
				return true;	
			}
		}
		return false;
	}
	
	private bool KeyPressed(string key)
	{
		if (_keyOverrides[key]) return true;
		foreach (string binding in _keys[key])
		{
			if (Input.GetKeyDown(binding))
			{
				return true;	
			}
		}
		return false;
	}

	public bool left
	{
		get{return KeyHeld("left");}
		set{_keyOverrides["left"] = value;}
	}
	
	public bool leftPressed
	{
		get{return KeyPressed("left");}
		set{_keyOverrides["left"] = value;}
	}
	
	public bool right
	{
		get{return KeyHeld("right");}
		set{_keyOverrides["right"] = value;}
	}
	
	public bool rightPressed
	{
		get{return KeyPressed("right");}
		set{_keyOverrides["right"] = value;}
	}
	
	public bool up
	{
		get{return KeyHeld(UP_STRING);}
		set{_keyOverrides[UP_STRING] = value;}
	}
	
	public bool down
	{
		get{return KeyHeld(DOWN_STRING);}
		set{_keyOverrides[DOWN_STRING] = value;}
	}

	public bool fire
	{
		get{return KeyHeld("fire");}
		set{_keyOverrides["fire"] = value;}
	}
	
	public bool autoFire
	{
		get{return KeyPressed("autoFire"); }
		set{_keyOverrides["autoFire"] = value;}
	}
	
	public bool melee
	{
		get{return KeyHeld("melee");}
		set{_keyOverrides["melee"] = value;}
	}

    public bool toggleWeapon
    {
        get { return KeyPressed("toggleWeapon"); }
        set{_keyOverrides["toggleWeapon"] = value;}
    }

    public bool itemMenu
    {
        get { return KeyPressed("itemMenu"); }
        set { _keyOverrides["itemMenu"] = value; }
    }

    public bool select
    {
        get { return KeyPressed("select"); }
        set { _keyOverrides["select"] = value; }
    }

    public bool back
    {
        get { return KeyPressed("back"); }
        set { _keyOverrides["back"] = value; }
    }

    public Vector3 movementVector
    {
        get
        {
            Vector3 xVector = Vector3.zero;
            Vector3 yVector = Vector3.zero;

            if (right)
            {
                xVector = Vector3.right;
            }
            else if (left)
            {
                xVector = -Vector3.right;
            }

            if (up)
            {
                yVector = Vector3.forward;
            }
            else if (down)
            {
                yVector = -Vector3.forward;
            }

            // Right wins over left and up over down, and diagonals are normalised, so right plus
            // up gives about (0.707, 0, 0.707). The override is added after normalising, so the
            // result can be longer than 1.
            return (yVector + xVector).normalized + _movementOverride;
        }

        set
        {
            _movementOverride = value;
        }
    }

    public Vector3 aimVector
    {
        get { return _aimOverride; }
        // Stores the value rotated in the horizontal plane and drops y. An input of (1, 0, 0) is
        // stored as (0, 0, -1), and the getter returns the stored value unchanged.
        set { _aimOverride = new Vector3(value.z, 0, -value.x); }
    }
}
