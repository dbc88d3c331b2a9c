using System;
using System.IO;
using DeepThought;
using UnityEngine;
using Xunit;

public class BootTests
{
	/// <summary>
	/// DeepThoughtBehaviour on a brain config of its own: initialise reaches each node once, ticks
	/// reach the nodes that asked for them each frame, and the groups load one entry a frame.
	/// </summary>
	[Fact]
	public void BehaviourInitialisesOnceTicksAndLoadsGroupsStepByStep()
	{
		using(GameHarness game = new GameHarness())
		{
			string resources = game.NewFolder();
			File.WriteAllText(Path.Combine(resources, "Brain.xml"), "<DeepThoughtRoot><tickRelays/><probe name='p'><ticked value='true'/><probe name='q'/></probe>"
				+ "<resourceGroups boot='A'><group name='A'><x/><x/><x/></group><group name='B'><x/></group></resourceGroups></DeepThoughtRoot>");
			game.Setup(resources, game.NewFolder());
			NeuronFactoryStore.add<Probe>("probe");
			DeepThoughtBehaviour brain = new GameObject("DeepThought").AddComponent<DeepThoughtBehaviour>();

			game.Frames(1);
			float progress = DeepThoughtBehaviour.LoadProgress;
			Assert.InRange(progress, 0.1f, 0.9f);
			DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = true;
			game.Frames(5);
			Assert.True(DeepThoughtBehaviour.HAS_PAUSED);
			Assert.Equal(progress, DeepThoughtBehaviour.LoadProgress);
			DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = false;
			game.Frames(5);
			Assert.True(DeepThoughtBehaviour.IsLoadFinished);
			Assert.Equal(1f, DeepThoughtBehaviour.LoadProgress);

			// A group loads once; done is called each time, and for a group that does not exist.
			int done = 0;
			brain.loadResourceGroup("B", () => done++);
			brain.loadResourceGroup("A", () => done++);
			brain.loadResourceGroup("Z", () => done++);
			game.Frames(3);
			Assert.Equal(3, done);
			Assert.Equal(2, game.Log.Split("loading resource group A").Length);

			Probe p = (Probe)Facades<DeepThoughtRoot>.Instance.getNeuron("p");
			Probe q = (Probe)p.getNeuron("q");
			Assert.Equal(1, p.Count(Neuron.INITIALISE_STRING));
			Assert.Equal(1, q.Count(Neuron.INITIALISE_STRING));
			Assert.Equal(Time.frameCount, p.Count(Neuron.TICK_STRING));
			Assert.Equal(0, q.Count(Neuron.TICK_STRING));
		}
	}

	/// <summary>
	/// The real brain config on the host's boot scene: every facade is created, initialised and
	/// found through Facades, and the boot groups load to the end without an error.
	/// </summary>
	[Fact]
	public void BootLoadsTheBrainToLoadFinished()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();

			Assert.Equal(1f, DeepThoughtBehaviour.LoadProgress);
			Assert.Empty(game.Errors);
			foreach(Neuron child in Facades<DeepThoughtRoot>.Instance)
			{
				if(child.GetType() != typeof(Neuron))
				{
					Type facades = typeof(Facades<>).MakeGenericType(child.GetType());
					Assert.True(child == facades.GetProperty("Instance").GetValue(null), child.getName() + " is not registered");
				}
			}
		}
	}

	/// <summary>
	/// The boot scene's loading bar shows from the start, the copyright screen finds it and hides it
	/// under its logos, and when the load lasts past the logos (held paused meanwhile, as on a slow
	/// device) shows it again for the rest of the load; once the load has finished it is gone.
	/// </summary>
	[Fact]
	public void LoadingBarShowsTheLoadAroundTheCopyrightLogos()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Setup(GameHarness.ResourcesFolder, game.NewFolder());
			Scenes.BuildBoot();
			LoadingBarGUITexture bar = (LoadingBarGUITexture)GameObject.FindObjectOfType(typeof(LoadingBarGUITexture));
			Assert.NotNull(bar);
			Assert.True(bar.visible);

			ScreenManagerCopyrightScreen copyright = null;
			for(int i = 0; i < GameHarness.FRAME_LIMIT && (copyright == null || copyright.currentStage != CopyrightDisplayStage.WAITING_FOR_LOAD); i++)
			{
				game.Frames(1);
				copyright = (ScreenManagerCopyrightScreen)GameObject.FindObjectOfType(typeof(ScreenManagerCopyrightScreen));
				DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = copyright != null && copyright.currentStage != CopyrightDisplayStage.WAITING_FOR_LOAD;
				if(copyright != null && copyright.currentStage == CopyrightDisplayStage.LEGO_SHOWING)
				{
					Assert.False(bar.visible);
				}
			}
			Assert.True(bar.visible);
			Assert.True(DeepThoughtBehaviour.LoadProgress < 1f);

			for(int i = 0; i < GameHarness.FRAME_LIMIT && Facades<FlowFacade>.Instance.CurrentLocation != "IntroMenu"; i++)
			{
				game.Frames(1);
			}
			Assert.True(DeepThoughtBehaviour.IsLoadFinished);
			Assert.True(bar == null);
			Assert.Empty(game.Errors);
		}
	}
}
