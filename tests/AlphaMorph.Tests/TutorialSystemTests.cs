/*
 * Feeds tutorial events straight into a TutorialSystem, without a running game, and reads back the
 * lesson texts it queued. Shown reaches the private tutorials list by reflection and reads each
 * entry's LessonText in list order, so the test sees both the formatted text and the order in
 * which messages were kept.
 */
using System.Collections;
using System.Reflection;
using AlphaMorph.Event;
using AlphaMorph.MenuSystem;
using Xunit;

namespace AlphaMorph.Tests
{
    public class TutorialSystemTests
    {
        static string[] Shown(TutorialSystem tutorialSystem)
        {
            // A wrong field name makes GetField return null and the GetValue call then throws,
            // failing the test.
            var entries = (IList)typeof(TutorialSystem).GetField("tutorials", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tutorialSystem);
            var texts = new string[entries.Count];
            for (int i = 0; i < texts.Length; i++)
                texts[i] = (string)entries[i].GetType().GetProperty("LessonText").GetValue(entries[i]);
            return texts;
        }

        [Fact]
        public void MessagesAreFormattedWithTheirArgumentsAndDuplicatesDropped()
        {
            var tutorialSystem = new TutorialSystem();
            // Alpha raises its messages with an object array of arguments.
            tutorialSystem.AddNewTutorial(new TutorialEventArgs(TutorialSystem.TutorialMessage.SYSTEM_UPGRADED_1, new object[] { "THRUSTER" }));
            tutorialSystem.AddNewTutorial(new TutorialEventArgs(TutorialSystem.TutorialMessage.SYSTEM_UPGRADE_AVAILABLE_2, new object[] { "LASER", "RIGHT" }));
            tutorialSystem.AddNewTutorial(new TutorialEventArgs(TutorialSystem.TutorialMessage.GAME_ON_0));
            // Same message and argument as the first event, so it must not add a second entry.
            tutorialSystem.AddNewTutorial(new TutorialEventArgs(TutorialSystem.TutorialMessage.SYSTEM_UPGRADED_1, "THRUSTER"));
            // A message without a lesson is ignored.
            tutorialSystem.AddNewTutorial(new TutorialEventArgs(TutorialSystem.TutorialMessage.LEAVING_GAME_AREA_0));

            // Insertion order is kept, and each text has its arguments filled in, with the
            // direction argument shown as D-PAD RIGHT.
            Assert.Equal(new[] { "THRUSTER SYSTEM UPGRADED", "LASER UPGRADE AVAILABLE, D-PAD RIGHT", "LEVEL BEGINNING" }, Shown(tutorialSystem));
        }
    }
}
