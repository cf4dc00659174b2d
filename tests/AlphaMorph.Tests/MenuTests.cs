using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AlphaMorph.Tests
{
    public class MenuTests
    {
        [Fact]
        public void StartLeavesTheSplashAndTitleForTheMainMenu()
        {
            using (var driver = new GameDriver())
            {
                driver.Until(() => driver.Top == "SplashScreen");
                driver.Tap(Buttons.Start);
                driver.Until(() => driver.Top == "TitleScreen");
                driver.Frames(30);
                Assert.Equal("TitleScreen", driver.Top);
                driver.Tap(Buttons.Start);
                driver.Until(() => driver.Top == "MainMenuScreen");
                Assert.Equal(new[] { "BackgroundScreen", "MainMenuScreen" }, System.Array.ConvertAll(driver.Screens, s => s.GetType().Name));
            }
        }
    }
}
