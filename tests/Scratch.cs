using System;
using System.IO;
using FlappyAvatar;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static FlappyAvatar.Tests.GameHarness;

namespace FlappyAvatar.Tests
{
    public class Scratch
    {
        public static void Shot(GameDriver g, string name)
        {
            Color[] s = g.Screen();
            byte[] b = new byte[s.Length * 4];
            for (int i = 0; i < s.Length; i++) { b[i*4]=s[i].R; b[i*4+1]=s[i].G; b[i*4+2]=s[i].B; b[i*4+3]=255; }
            File.WriteAllBytes("/tmp/shots/" + name + ".rgba", b);
            Console.WriteLine("shot " + name + " state " + g.State);
        }

        [Fact]
        public void ExplorePaid()
        {
            Play(g =>
            {
                g.Until(() => FlappyAvatarGame.splashDone, "intro");
                g.Press(Buttons.A);
                g.Frames(30);
                Shot(g, "p1_main");
                g.Press(Buttons.A);
                g.Frames(10);
                g.Press(Buttons.A);
                g.Until(() => g.State == FlappyAvatarGame.gameState.gameoverMenu, "game over", 1200);
                g.Frames(30);
                Shot(g, "p2_gameover");
                g.Press(Buttons.A);
                g.Frames(5);
                Console.WriteLine("after A " + g.State);
                g.Press(Buttons.A);
                g.Until(() => g.State == FlappyAvatarGame.gameState.gameoverMenu, "game over", 1200);
                g.Frames(30);
                g.Press(Buttons.B);
                g.Frames(30);
                Shot(g, "p3_table");
                g.Press(Buttons.A);
                g.Frames(30);
                Shot(g, "p4_table_toggled");
                g.Press(Buttons.Y);
                g.Frames(5);
                Shot(g, "p5_confirm");
                g.Press(Buttons.A);
                g.Frames(30);
                Shot(g, "p6_cleared");
            }, beforeStart: () => Microsoft.Xna.Framework.GamerServices.Guide.Purchase());
        }

        [Fact]
        public void Explore()
        {
            Play(g =>
            {
                g.Until(() => FlappyAvatarGame.splashDone, "intro");
                Shot(g, "1_ctrl");
                g.Press(Buttons.A);
                g.Frames(30);
                Shot(g, "2_main");
                g.Press(Buttons.DPadDown);
                Shot(g, "3_main_mp");
                g.Press(Buttons.DPadUp);
                g.Press(Buttons.A);
                g.Frames(10);
                Shot(g, "4_getready");
                g.Press(Buttons.A);
                g.Frames(30);
                Shot(g, "5_ingame");
                g.Until(() => g.State == FlappyAvatarGame.gameState.gameoverMenu, "game over", 1200);
                g.Frames(10);
                Shot(g, "6_gameover");
                g.Press(Buttons.B);
                g.Frames(10);
                Shot(g, "7_after_b");
            });
        }
    }
}
