/*
 * Tests the game's starting state: the intro screen, the counts of loaded content and which menu
 * commands work there. They drive the game through the harness mH, using Menu, Click and Find, and
 * check static Utility fields after each step.
 */
using System;
using System.Collections.Generic;
using MidaRo.BribeVan;
using MidaRo.QuadaTor;
using MidaRo.RedBall;
using Xunit;

namespace MidaRo.Tests
{
	public class StartTests : GameTest
	{
		[Fact]
		public void StartsOnIntroWithEverythingLoaded()
		{
			Assert.Equal(Utility.GameScreen.INTRO, Utility.mCurrentScreen);
			Assert.Equal(24, Utility.mFontList.GetCount());
			for (int i = 0; i < Utility.mFontList.GetCount(); i++)
			{
				Assert.NotNull(Utility.mFontList.GetItem(i).SpriteFontValue);
			}
			Assert.NotNull(Utility.mTextureList.GetTexture2D("introscreen"));
			Assert.NotSame(Utility.mTextureList.GetTexture2D("error"), Utility.mTextureList.GetTexture2D("background"));
			Assert.NotNull(Utility.mArmySong);
			Assert.NotNull(Utility.mClickSound);
			Assert.Equal(3, Utility.mInfantrySheet.GetCount());
			Assert.Equal(12, Utility.eringl.Count());
			Assert.Equal(12, Utility.oringl.Count());
			Assert.Equal(4, Utility.mHelpList.GetCount());
			Assert.Equal(8, Utility.mPtList.GetCount());
			// the font and texture lists keep their names through a file
			SpriteFontList fonts = new SpriteFontList();
			// Both lists write to the same lists.xml, and the texture list overwrites the font
			// file. The && means ReadFile runs only if WriteFile returned true.
			Assert.True(Utility.mFontList.WriteFile("lists.xml") && fonts.ReadFile("lists.xml"));
			Assert.Equal(Utility.mFontList.FindContentName("Arial12Bold"), fonts.FindContentName("Arial12Bold"));
			TextureList textures = new TextureList();
			Assert.True(Utility.mTextureList.WriteFile("lists.xml") && textures.ReadFile("lists.xml"));
			Assert.NotNull(textures.GetContentName("introscreen"));
		}

		[Fact]
		public void IntroMenuAllowsOnlyItsCommands()
		{
			List<string> allowed = new List<string> { "load", "newscen", "exit", "about", "instruc" };
			// debugview counts as allowed only when mAllowDebugView is set, so the expected set
			// follows that flag.
			if (Utility.mAllowDebugView)
			{
				allowed.Add("debugview");
			}
			for (int i = 0; i < Utility.mMenuBar.GetCount(); i++)
			{
				DropMenuList list = Utility.mMenuBar.GetItem(i);
				for (int j = 0; j < list.GetCount(); j++)
				{
					DropMenuItem item = list.GetItem(j);
					// Every item of every drop menu must be active exactly when its command is
					// allowed, so an extra active item fails as surely as a missing one.
					Assert.Equal(allowed.Contains(item.Command), item.IsActive);
				}
			}
			// zoomin is not an allowed intro command, so the zoom must stay Strategic and the
			// screen must stay INTRO.
			mH.Menu("zoomin");
			Assert.Equal(WorkingValues.ZoomLevel.Strategic, Utility.GetZoom());
			Assert.Equal(Utility.GameScreen.INTRO, Utility.mCurrentScreen);
		}

		[Fact]
		public void InstructionsShowFirstPageAndFollowLinks()
		{
			mH.Menu("instruc");
			Assert.Equal(Utility.GameScreen.INSTRUC, Utility.mCurrentScreen);
			Assert.Equal("Instructions", GameHarness.TitleOf(Utility.mInstrucScreen));
			mH.Click(mH.Find(Utility.mInstrucScreen, InstrucScreen.LINKS_SURFACE));
			Assert.Equal("Depots and convoys", GameHarness.TitleOf(Utility.mInstrucScreen));
			// A second click on the links surface returns from the convoy page to the first page.
			mH.Click(mH.Find(Utility.mInstrucScreen, InstrucScreen.LINKS_SURFACE));
			Assert.Equal("Instructions", GameHarness.TitleOf(Utility.mInstrucScreen));
		}

		[Fact]
		public void AboutShowsTheAboutScreen()
		{
			mH.Menu("about");
			Assert.Equal(Utility.GameScreen.ABOUT, Utility.mCurrentScreen);
			// The test passes if drawing one frame of the about screen does not throw.
			mH.Game.RunOneFrame();
		}

		[Fact]
		public void ExitEndsTheGame()
		{
			bool exited = false;
			// The handler is attached before Run, which returns once the exit command has ended
			// the game.
			mH.Game.Exiting += (s, e) => exited = true;
			mH.Menu("exit");
			mH.Game.Run();
			Assert.True(exited);
		}
	}
}
