/*
 * Shows the opening screen. The constructor builds a title banner over the "introscreen" texture
 * once. EnterScreen limits the commands to "load", "newscen", "exit", "about" and "instruc". Draw
 * paints the background layer, then the registered surfaces.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MidaRo.BribeVan;

namespace MidaRo.RedBall {
    public class IntroScreen : BaseScreen {

        public static string CLASS_NAME = typeof(IntroScreen).Name;

        public const string TITLE        = "Red Ball Express";

        public IntroScreen() {
            Title aTitle  = new Title(Utility.mFontList.GetArialBoldFont(7), ScreenDimensions.mClientWidth, 100, TITLE,
                                      Color.Black, Color.Olive, Color.Black);
            LoadUnder(aTitle, Utility.mTextureList.GetTexture2D("introscreen"));
        }

        public override void EnterScreen() {
            // Clearing the inherited mSurfaces list drops anything registered on an earlier visit,
            // and this screen adds nothing back.
            mSurfaces.Clear();

            List<string> actives = new List<string>();
            actives.Add("load");
            actives.Add("newscen");
            actives.Add("exit");
            actives.Add("about");
            actives.Add("instruc");
            Utility.OnlyActiveCommands(actives, Utility.mAllowDebugView);
        }

        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea) {
            DrawUnder(gameTime, aSpriteBatch, aClientArea);
            DrawSurfaces(gameTime, aSpriteBatch);
        }

    }
}
