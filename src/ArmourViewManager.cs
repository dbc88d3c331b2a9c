/*
 * Runs a 3D shop carousel with one row of armours and two rows of weapons. Each row is a line of
 * anchor transforms, each wrapped in an ObjectPositionManager slot. The item at a slot is the
 * player's 1-based index plus the slot's distance from the row's middle, wrapping around the name
 * list. refreshArmours reads the name lists and the equipped items, creates any missing slots and
 * starts ShowShop, which builds the slots over several frames. The move methods and Update wait
 * until that finishes. A move shifts built objects one slot along and builds only the newly
 * exposed end slot.
 */
using UnityEngine;
using System.Collections;
using System;


public class ArmourViewManager : MonoBehaviour {


    public GameObject cameraTetherObject;
    public GameObject shadowPrefab;
    private const float ROW_HEIGHT_GAP = 5f;
    private const float TRANSITION_TIME = 0.3f;
    /// <summary>
    /// Set by Start, or on first access to Instance, which also runs init on the object it finds.
    /// </summary>
    private static ArmourViewManager _instance;

    /// <summary>
    /// Row anchors assigned in the inspector; each array needs at least one transform, because
    /// drawGizmoLine reads its last element.
    /// </summary>
    public Transform[] armourPositions, weaponOnePositions, weaponTwoPositions;
    /// <summary>
    /// One slot manager per anchor, in the same order as the matching position array.
    /// </summary>
    ObjectPositionManager[] armours, weaponOnes, weaponTwos;
    /// <summary>
    /// 1-based index into allWeaponNames for each of the three weapon slots; subtract one before
    /// reading the array.
    /// </summary>
    int[] currentWeaponSlotsWeaponIdxs;
    /// <summary>
    /// currentArmourIndex is 1-based into allArmours; currentDisplayRow stays within 0 to 3.
    /// </summary>
    int currentDisplayRow = 0, currentArmourIndex = 0, currentWeaponSlotIndex = 0;
    float currentTranstionTime = 0f;
    bool hasInitialisedShop = false, hasDoneInit = false, isShopBeingGenerated = false, doTransitionLeft = false, doTransitionRight = false;
    /// <summary>
    /// The full lists decide what the carousel shows; the valid lists are read only by the
    /// availability properties.
    /// </summary>
    string[] allArmours, allWeaponNames;
    string[] validArmours, validWeaponNames;

    /// <summary>
    /// Finds the scene's manager lazily and initialises it; logs and returns null when none exists.
    /// </summary>
    public static ArmourViewManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType(typeof(ArmourViewManager)) as ArmourViewManager;
                if (_instance != null ){
                    _instance.init();
                } else {
                    Debug.Log("Unable to find ArmourViewManager... uh oh.");
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Claims the singleton and turns off every Light under this object.
    /// </summary>
    void Start() {
        _instance = this;

        // switch off all the lights in local space (they're not used right now...)
        Light[] lights = gameObject.GetComponentsInChildren<Light>();
        foreach(Light light in lights) {
            light.enabled = false;
        }
    }

    /// <summary>
    /// Allocates empty slot arrays sized to the anchor arrays; initialiseArmours fills them with
    /// slot managers.
    /// </summary>
    public void init() {

        armours = new ObjectPositionManager[ armourPositions.Length ];
        weaponOnes = new ObjectPositionManager[ weaponOnePositions.Length ];
        weaponTwos = new ObjectPositionManager[ weaponTwoPositions.Length ];

        hasDoneInit = true;
    }

    public void refreshArmours() {
        initialiseArmours();
    }

    private void initialiseArmours() {
        
        allArmours = Facades<ArmourFacade>.Instance.getArmourNames(false);
        allWeaponNames = Facades<WeaponFacade>.Instance.getWeaponNames(false);

        validArmours = Facades<ArmourFacade>.Instance.getArmourNames(true);
        validWeaponNames = Facades<WeaponFacade>.Instance.getWeaponNames(true);

        string playerArmourName = Facades<PlayerDataFacade>.Instance.currentArmour;
        // Falls back to the first armour when the equipped name is missing; if a name repeats, its
        // last match wins.
        currentArmourIndex = 1;
        for (int i = 0; i < allArmours.Length; i++) {
            if (playerArmourName == allArmours[i]) {
                currentArmourIndex = i + 1;
            }
        }

        // Each slot starts on the first weapon and moves to the equipped weapon's position when
        // that name is found.
        currentWeaponSlotsWeaponIdxs = new int[3] {1, 1, 1};
        currentWeaponSlotIndex = 0;

        for (int i = 0; i < 3; i++) {
            string weapon = Facades<PlayerDataFacade>.Instance.getWeapon(i);

            for (int j = 0; j < allWeaponNames.Length; j++) {
                if (weapon == allWeaponNames[j]) {
                    currentWeaponSlotsWeaponIdxs[i] = j + 1;
                }
            }
        }

        if (armours == null) {
            armours = new ObjectPositionManager[ armourPositions.Length ];
        }

        if (weaponOnes == null) {
            weaponOnes = new ObjectPositionManager[ weaponOnePositions.Length ];
        }

        if (weaponTwos == null) {
            weaponTwos = new ObjectPositionManager[ weaponTwoPositions.Length ];
        }

        // Walks to the longest row's length and bounds-checks each row on its own, so the rows may
        // differ in size.
        for (int i = 0, max = Mathf.Max( armourPositions.Length, Mathf.Max(weaponOnePositions.Length, weaponTwoPositions.Length) ); i < max; i++) {
            if (i < armourPositions.Length) {
                if (armours[i] == null) {
                    armours[i] = new ObjectPositionManager(armourPositions[i], 0.5f);
                } else {
                    // Existing armour slots keep their objects and only re-equip weapon slot 0's
                    // weapon.
                    armours[i].setWeapon( allWeaponNames[ currentWeaponSlotsWeaponIdxs[0] - 1 ] );
                }
            }

            if (i < weaponOnePositions.Length) {
                if (weaponOnes[i] == null) {
                    weaponOnes[i] = new ObjectPositionManager(weaponOnePositions[i], 0.5f);
                }
            }

            if (i < weaponTwoPositions.Length) {
                if (weaponTwos[i] == null) {
                    weaponTwos[i] = new ObjectPositionManager(weaponTwoPositions[i], 0.5f);
                }
            }
        }

        // Pauses moves and Update until the rebuild ends; a call during a running build starts no
        // second coroutine, and the running one uses the new indices for slots it has not reached.
        hasInitialisedShop = false;
        if (!isShopBeingGenerated) {
            isShopBeingGenerated = true;
            StartCoroutine(ShowShop());
        }
    }



    /// <summary>
    /// Builds one slot at each end of frame, armour then weapon one then weapon two per position,
    /// spreading instantiation over many frames.
    /// </summary>
    IEnumerator ShowShop() {
        yield return new WaitForEndOfFrame();
        int maxLength = Mathf.Max(armourPositions.Length, Mathf.Max(weaponOnePositions.Length, weaponTwoPositions.Length));
        for (int i = 0; i < maxLength; i++) {
            if (i < armourPositions.Length) {
                setArmourAtPosition(i);
            }
            yield return new WaitForEndOfFrame();

            if (i < weaponOnePositions.Length) {
                setWeaponOneAtPosition(i);
            }
            yield return new WaitForEndOfFrame();

            if (i < weaponTwoPositions.Length) {
                setWeaponTwoAtPosition(i);
            }
            yield return new WaitForEndOfFrame();
        }
        hasInitialisedShop = true;
        isShopBeingGenerated = false;
        yield return null;
    }


    public void moveArmourLeft() {
        // Ignored until the shop is built, during a transition, or at the first armour, so the
        // index never drops below 1.
        if (!hasInitialisedShop || currentArmourIndex <= 1 || doTransitionLeft || doTransitionRight) return;
        currentArmourIndex--;

        // The last slot is emptied first because the loop below hands it its left neighbour's
        // object.
        armours[ armours.Length-1 ].clear();

        // Runs downward so each slot takes its neighbour's object before that neighbour is
        // overwritten; slot 0 ends up empty.
        for (int i = armours.Length - 1; i >= 1; i--) {
            armours[i].manageNewGameObject( armours[i - 1].removeObject() );
        }

        setArmourAtPosition(0);
    }

    private void setArmourAtPosition(int position) {

        // Offsets from the middle slot with wraparound: with 5 slots (middle 2), 4 armours and
        // index 1, slot 0 gives (1-2)%4 = -1, plus 4 is 3, so allArmours[2]. A sum of 0 gives 4,
        // the last armour.
        int offset = position - Mathf.FloorToInt(armours.Length / 2f);
        int idx = (currentArmourIndex + offset) % allArmours.Length;
        if (idx <= 0) {
            idx += allArmours.Length;
        }
        string armourName = allArmours[idx - 1];

        ArmourDefinition dataDef = Facades<ArmourFacade>.Instance.GetArmour( armourName );

        // Skips rebuilding when the slot already shows an active object for this armour, which
        // keeps a refresh from respawning unchanged slots.
        if (armours[ position ].gameObjectHandled != null && armours[ position ].gameObjectHandled.activeInHierarchy && armours[position].gameObjectHandled.name.StartsWith(dataDef.hdArmourName)) {
            return;
        }

        // Spawned at the anchor and then moved by any ObjectPositionOffset the model carries.
        GameObject armourObject = dataDef.getHDInstance( armourPositions[position].position, armourPositions[position].rotation );
        ObjectPositionOffset positionOffset = armourObject.GetComponent<ObjectPositionOffset>();
        if (positionOffset != null) {
            armourObject.transform.position += positionOffset.offset; 
        }

        ObjectPositionManager.removeShadow(armourObject);

        // Reuses a child named Shadow if one is present, otherwise spawns one from shadowPrefab.
        Transform shadowTransform = armourObject.transform.Find("Shadow");
        GameObject shadowToUse = null;
        if (shadowTransform == null) {
            shadowToUse = PrefabSpawner.Spawn(shadowPrefab, armourObject.transform.position, armourObject.transform.rotation);
            // Named so the Find call above locates it on this object later.
            shadowToUse.name = "Shadow";
        } else {
            shadowToUse = shadowTransform.gameObject;
        }
        shadowToUse.transform.parent = armourObject.transform;

        ShadowFollow shadowFollow = shadowToUse.GetComponent<ShadowFollow>();
        // The shadow tracks the model's root/waist bone and takes its height from the slot anchor.
        shadowFollow.transformToFollow = armourObject.transform.Find("root/waist");
        shadowFollow.heightMarkTransform = armours[position].position;

        armours[ position ].clear();
        armours[ position ].manageNewGameObject(armourObject);
        // Each new armour carries the weapon of the currently selected slot.
        armours[ position ].setWeapon( allWeaponNames[ currentWeaponSlotsWeaponIdxs[ currentWeaponSlotIndex ] - 1 ] );
    }

    private void setWeaponOneAtPosition(int position) {
        int offset = position - Mathf.FloorToInt(weaponOnes.Length / 2f);
        // Same wraparound as armours, driven by weapon slot 0's index.
        int idx = (currentWeaponSlotsWeaponIdxs[0] + offset) % allWeaponNames.Length;
        if (idx <= 0) {
            idx += allWeaponNames.Length;
        }
        string weaponName = allWeaponNames[ idx - 1 ];

        WeaponDefinition dataDef = Facades<WeaponFacade>.Instance.GetWeapon( weaponName );

        // Matches against the holder naming below to skip rebuilding an unchanged slot.
        if (weaponOnes[ position ].gameObjectHandled != null && weaponOnes[position].gameObjectHandled.activeInHierarchy && weaponOnes[position].gameObjectHandled.name.StartsWith("WeaponHolder-HD" + dataDef.weaponName)) {
            return;
        }

        GameObject weaponObject = dataDef.getHDInstance( weaponOnePositions[position].position, Quaternion.identity );

        // The model is shrunk and tilted -90 degrees about x before it is placed in its holder.
        weaponObject.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        weaponObject.transform.eulerAngles = new Vector3(-90f, 0f, 0f);

        // The holder sits on the anchor and carries SlowRotate, so the weapon spins around the
        // anchor and not the model's own pivot.
        GameObject parentHolder = new GameObject();
        parentHolder.transform.position = weaponOnePositions[position].position;
        parentHolder.name = "WeaponHolder-" + weaponObject.name;
        weaponObject.transform.parent = parentHolder.transform;
            
        WeaponBoundingCube cube = weaponObject.GetComponent<WeaponBoundingCube>();
        if (cube != null) {
            Bounds box = cube.relativeBoundingCube;
            // Centres the model on the holder using the negated bounding-cube centre; the cube's z
            // feeds local y to match the x tilt above.
            float localY = -box.center.z;
            float localX = -box.center.x;
            weaponObject.transform.localPosition = new Vector3(localX, localY, 0);
        } else {
            // Fixed offset used when the model has no WeaponBoundingCube.
            weaponObject.transform.localPosition = new Vector3(-0.2f, 1f, 0);
        }

        parentHolder.AddComponent<SlowRotate>();

        weaponOnes[ position ].clear();
        weaponOnes[ position ].manageNewGameObject(parentHolder);
    }
    private void setWeaponTwoAtPosition(int position) {
        int offset = position - Mathf.FloorToInt(weaponTwos.Length / 2f);
        // Same as weapon one, but driven by weapon slot 1's index, with a fallback offset of (0,
        // 1, 0).
        int idx = (currentWeaponSlotsWeaponIdxs[1] + offset) % allWeaponNames.Length;
        if (idx <= 0) {
            idx += allWeaponNames.Length;
        }
        string weaponName = allWeaponNames[ idx - 1 ];

        WeaponDefinition dataDef = Facades<WeaponFacade>.Instance.GetWeapon( weaponName );

        if (weaponTwos[ position ].gameObjectHandled != null && weaponTwos[position].gameObjectHandled.activeInHierarchy && weaponTwos[position].gameObjectHandled.name.StartsWith("WeaponHolder-HD" + dataDef.weaponName)) {
            return;
        }

        GameObject weaponObject = dataDef.getHDInstance( weaponTwoPositions[position].position, Quaternion.identity );

        weaponObject.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        weaponObject.transform.eulerAngles = new Vector3(-90f, 0f, 0f);

        GameObject parentHolder = new GameObject();
        parentHolder.transform.position = weaponTwoPositions[position].position;
        parentHolder.name = "WeaponHolder-" + weaponObject.name;
        weaponObject.transform.parent = parentHolder.transform;
            
        WeaponBoundingCube cube = weaponObject.GetComponent<WeaponBoundingCube>();
        if (cube != null) {
            Bounds box = cube.relativeBoundingCube;
            float localY = -box.center.z;
            float localX = -box.center.x;
            weaponObject.transform.localPosition = new Vector3(localX, localY, 0);
        } else {
            weaponObject.transform.localPosition = new Vector3(0f, 1f, 0);
        }

        parentHolder.AddComponent<SlowRotate>();

        weaponTwos[ position ].clear();
        weaponTwos[ position ].manageNewGameObject(parentHolder);
    }

    public void setDisplayRow(int rowToDisplay) {
        // Shifts every anchor by 5 units per row of difference: going from row 0 to row 2 raises
        // each anchor 10 units, and going from 3 to 1 lowers each anchor 10 units.
        int rowDiff = Mathf.Clamp( rowToDisplay, 0, 3 ) - currentDisplayRow;
        currentDisplayRow = Mathf.Clamp( rowToDisplay, 0, 3 );

        foreach (ObjectPositionManager slot in armours) {
            Vector3 pos = slot.position.localPosition;
            pos.y += ROW_HEIGHT_GAP * rowDiff;
            slot.position.localPosition = pos;

            if (slot.gameObjectHandled != null) {
                // Handled objects snap to the anchor's new world height and keep their x and z.
                pos = slot.gameObjectHandled.transform.position;
                pos.y = slot.position.position.y;
                slot.gameObjectHandled.transform.position = pos;
            }
        }

        foreach (ObjectPositionManager slot in weaponOnes) {
            Vector3 pos = slot.position.localPosition;
            pos.y += ROW_HEIGHT_GAP * rowDiff;
            slot.position.localPosition = pos;

            if (slot.gameObjectHandled != null) {
                pos = slot.gameObjectHandled.transform.position;
                pos.y = slot.position.position.y;
                slot.gameObjectHandled.transform.position = pos;
            }
        }

        foreach (ObjectPositionManager slot in weaponTwos) {
            Vector3 pos = slot.position.localPosition;
            pos.y += ROW_HEIGHT_GAP * rowDiff;
            slot.position.localPosition = pos;

            if (slot.gameObjectHandled != null) {
                pos = slot.gameObjectHandled.transform.position;
                pos.y = slot.position.position.y;
                slot.gameObjectHandled.transform.position = pos;
            }
        }
    }

    //Right
    public void moveArmourRight() {
        // Capped by the facade's armour count instead of the list length, with the same guards as
        // moveArmourLeft.
        if (!hasInitialisedShop || currentArmourIndex >= Facades<ArmourFacade>.Instance.NumArmours || doTransitionLeft || doTransitionRight) return;
        currentArmourIndex++;

        // Slot 0 is emptied first because the loop below hands it its right neighbour's object.
        armours[ 0 ].clear();

        // Runs upward so each slot takes its neighbour's object before that neighbour is
        // overwritten.
        for (int i = 0; i < armours.Length - 1; i++) {
            armours[i].manageNewGameObject( armours[i + 1].removeObject() );
        }

        setArmourAtPosition(armours.Length - 1);
    }

    public void moveWeaponLeft() {
        // Weapon slot 2 has no row here, so a move on it only changes its index and the armours'
        // weapon.
        if (!hasInitialisedShop || currentWeaponSlotsWeaponIdxs[ currentWeaponSlotIndex ] <= 1) return;

        currentWeaponSlotsWeaponIdxs[ currentWeaponSlotIndex ]--;

        // Re-equips the armours before the row shifts, so they show the new weapon.
        refreshWeapons();

        if (currentWeaponSlotIndex == 0) {
            weaponOnes[ weaponOnes.Length - 1 ].clear();
            for (int i = weaponOnes.Length - 1; i >= 1; i--) {
                weaponOnes[i].manageNewGameObject( weaponOnes[i - 1].removeObject() );
            }

            setWeaponOneAtPosition(0);
        } 
        
        if (currentWeaponSlotIndex == 1) {
            weaponTwos[ weaponTwos.Length - 1 ].clear();
            for (int i = weaponTwos.Length - 1; i >= 1; i--) {
                weaponTwos[i].manageNewGameObject( weaponTwos[i - 1].removeObject() );
            }

            setWeaponTwoAtPosition(0);
        }
    }

    public void moveWeaponRight() {
        // Capped at the list length, so the index stays within 1 to allWeaponNames.Length.
        if (!hasInitialisedShop || currentWeaponSlotsWeaponIdxs[ currentWeaponSlotIndex ] >= allWeaponNames.Length) return;

        currentWeaponSlotsWeaponIdxs[ currentWeaponSlotIndex ]++;

        refreshWeapons();

        if (currentWeaponSlotIndex == 0) {
            weaponOnes[ 0 ].clear();
            for (int i = 0; i < weaponOnes.Length - 1; i++) {
                weaponOnes[i].manageNewGameObject( weaponOnes[i + 1].removeObject() );
            }
            
            setWeaponOneAtPosition(weaponOnes.Length - 1);

        }

        if (currentWeaponSlotIndex == 1) {
            
            weaponTwos[ 0 ].clear();
            for (int i = 0; i < weaponTwos.Length - 1; i++) {
                weaponTwos[i].manageNewGameObject( weaponTwos[i + 1].removeObject() );
            }

            setWeaponTwoAtPosition(weaponTwos.Length - 1);
        }
    }

    /// <summary>
    /// Clamps the slot to 0 to 2 and resets all three indices to the equipped weapons, discarding
    /// unsaved browsing; a weapon not found keeps its previous index.
    /// </summary>
    public void changeSlot(int newSlot) {
        currentWeaponSlotIndex = Mathf.Clamp(newSlot, 0, 2);

        for (int i = 0; i < 3; i++) {
            string weapon = Facades<PlayerDataFacade>.Instance.getWeapon(i);
            for (int j = 0; j < allWeaponNames.Length; j++) {
                if (weapon == allWeaponNames[j]) {
                    currentWeaponSlotsWeaponIdxs[i] = j + 1;
                }
            }
        }

        refreshWeapons();
    }

    /// <summary>
    /// Gives every armour slot the weapon of the selected slot.
    /// </summary>
    void refreshWeapons() {
        for (int i = 0; i < armours.Length; i++) {
            armours[i].setWeapon( allWeaponNames[ currentWeaponSlotsWeaponIdxs[ currentWeaponSlotIndex ] - 1 ] );
        }
    }

    /// <summary>
    /// Linear search for the current armour's name in validArmours.
    /// </summary>
    public bool IsCurrentArmourAvalible {
        get {
            foreach (string name in validArmours) {
                if (allArmours[currentArmourIndex - 1] == name) {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Linear search for the selected slot's current weapon in validWeaponNames.
    /// </summary>
    public bool IsCurrentWeaponAvalible {
        get {
            foreach (string name in validWeaponNames) {
                if (allWeaponNames[ currentWeaponSlotsWeaponIdxs[ currentWeaponSlotIndex ] - 1 ] == name) {
                    return true;
                }
            }
            return false;
        }
    }

    public int CurrentArmourIndex {
        get {
            return currentArmourIndex;
        }
    }
    public string CurrentArmourName {
        get {
            return allArmours[currentArmourIndex - 1];
        }
    }

    /// <summary>
    /// Returns the 1-based index, not an array position.
    /// </summary>
    public int CurrentWeaponIndex {
        get {
            return currentWeaponSlotsWeaponIdxs[ currentWeaponSlotIndex ];
        }
    }
    public string CurrentWeaponName {
        get {
            return allWeaponNames[ currentWeaponSlotsWeaponIdxs[ currentWeaponSlotIndex ] - 1 ];
        }
    }

    public int CurrentWeaponSlot {
        get {
            return currentWeaponSlotIndex;
        }
    }

    void OnDestroy() {
        clearAllArmours();
    }

    /// <summary>
    /// Skips missing arrays and slots, so it can run from OnDestroy before or during
    /// initialisation.
    /// </summary>
    public void clearAllArmours() {
        if (armours != null && armours.Length > 0) {
            for (int i = 0; i < armours.Length; i++) {
                if (armours[i] != null) {
                    armours[i].clear();
                }
            }
        }

        if (weaponOnes != null && weaponOnes.Length > 0) {
            for (int i = 0; i < weaponOnes.Length; i++) {
                if (weaponOnes[i] != null) {
                    weaponOnes[i].clear();
                }
            }
        }

        if (weaponTwos != null && weaponTwos.Length > 0) {
            for (int i = 0; i < weaponTwos.Length; i++) {
                if (weaponTwos[i] != null) {
                    weaponTwos[i].clear();
                }
            }
        }
    }

    void Update() {
        // Slot managers are ticked only after init and a completed build.
        if (!hasDoneInit || !hasInitialisedShop) {
            return;
        }

        for (int i = 0; i < armours.Length; i++) {
            armours[i].update();
        }

        for (int i = 0; i < weaponOnes.Length; i++) {
            weaponOnes[i].update();
        }

        for (int i = 0; i < weaponTwos.Length; i++) {
            weaponTwos[i].update();
        }
    }

    /// <summary>
    /// Draws each row's anchors in the editor: armour yellow, weapon one orange, weapon two red.
    /// </summary>
    void OnDrawGizmos() {
        Gizmos.color = Color.yellow;
        drawGizmoLine( armourPositions );

        Gizmos.color = Color.Lerp(Color.red, Color.yellow, 0.5f);
        drawGizmoLine( weaponOnePositions );

        Gizmos.color = Color.red;
        drawGizmoLine( weaponTwoPositions );
    }

    private void drawGizmoLine(Transform[] lineTransforms) {
        // Joins consecutive anchors with lines; an empty array throws when its last element is
        // read.
        for (int i = 0; i < lineTransforms.Length - 1; i++) {
            Gizmos.DrawSphere(lineTransforms[i].position, 0.15f);
            Gizmos.DrawLine(lineTransforms[i].position, lineTransforms[i + 1].position);
        }
        Gizmos.DrawSphere(lineTransforms[lineTransforms.Length - 1].position, 0.15f);
    }

    public void updateCameraPosition(Vector2 direction) { }
}
