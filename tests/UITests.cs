/*
 * Checks the generated FairyGUI component classes. It loads the Common, Hall and MainUI packages
 * from the 001_GameConfig/UI folder and registers their binders. It then checks that each
 * CreateInstance returns its own class with named children bound.
 */
using System;
using System.IO;
using Common;
using FairyGUI;
using Hall;
using MainUI;
using Xunit;

namespace Tests
{
    public class UITests
    {
        /// <summary>
        /// Both loading and binding are needed before any CreateInstance call in the test.
        /// </summary>
        private static void AddPackages()
        {
            // Walks up from the test output directory until a parent holds 001_GameConfig. It
            // throws DirectoryNotFoundException once the root's Parent is null.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "001_GameConfig")))
                dir = dir.Parent ?? throw new DirectoryNotFoundException("001_GameConfig");
            string ui = Path.Combine(dir.FullName, "001_GameConfig", "UI");
            UIPackage.AddPackage(Path.Combine(ui, "Common"));
            UIPackage.AddPackage(Path.Combine(ui, "Hall"));
            UIPackage.AddPackage(Path.Combine(ui, "MainUI"));
            // BindAll registers the generated classes, so CreateInstance returns them rather than
            // plain components.
            CommonBinder.BindAll();
            HallBinder.BindAll();
            MainUIBinder.BindAll();
        }

        [Fact]
        public void EachCreateInstanceBuildsItsClassWithItsChildrenBound()
        {
            AddPackages();

            UI_MainUI main = UI_MainUI.CreateInstance();
            Assert.IsType<UI_MainUI>(main);
            Assert.Equal("View", main.m_View.name);
            Assert.Equal("Tip", main.m_Tip.name);

            UI_HallUI hall = UI_HallUI.CreateInstance();
            Assert.IsType<UI_HallUI>(hall);
            var start = Assert.IsType<UI_ButtonDefault>(hall.m_StartSeason);
            Assert.Equal("StartSeason", start.name);
            Assert.Equal("bg", start.m_bg.name);
            Assert.Equal("name", start.m_name.name);

            UI_HallSeason season = UI_HallSeason.CreateInstance();
            Assert.IsType<UI_HallSeason>(season);
            Assert.Equal("SeasonName", season.m_SeasonName.name);

            UI_ButtonDefault button = UI_ButtonDefault.CreateInstance();
            Assert.IsType<UI_ButtonDefault>(button);
            Assert.NotNull(button.m_bg);
            Assert.NotNull(button.m_name);
            // Each CreateInstance builds new children, so a standalone button shares none with the
            // hall's button.
            Assert.NotSame(start.m_bg, button.m_bg);

            Assert.IsType<UI_TipTitleUI>(UI_TipTitleUI.CreateInstance());
            Assert.IsType<UI_TipTitleItem>(UI_TipTitleItem.CreateInstance());
        }
    }
}
