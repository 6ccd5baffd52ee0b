using UnityEngine;

namespace ElroRia.SimpleLogger.Example {
    /// <summary>
    /// Uses the logger as a game script does, on the shipped settings.
    /// </summary>
    public class ExampleScript : ScriptableObject {
        static void Main() {
            new ExampleScript().Start();
        }

        void Start() {
            LoggerUtil.OnError += (tag, format) => System.Console.WriteLine("OnError: " + tag + " " + format);
            LoggerUtil.OnErrorWithCode += (tag, log, code) => System.Console.WriteLine("OnErrorWithCode: " + tag + " " + log + " " + code);

            LoggerUtil.Log(LoggerTags.Inventory, "Picked up {0} x{1}", "Potion", 3);
            // Verbose is off for every tag in the shipped settings, so this prints nothing.
            LoggerUtil.LogVerbose(LoggerTags.Inventory, "Slot {0} refreshed", 7);
            LoggerUtil.LogWarning(LoggerTags.Shop | LoggerTags.Server, "Price list is {0} minutes old", 12);
            LoggerUtil.Log(LoggerTags.Combat, this, "Hit for {0} damage", 25);
            LoggerUtil.LogError(LoggerTags.Quests, "Quest {0} has no reward", "Q-17");
            LoggerUtil.LogError(LoggerTags.Server, 503, "Server {0} is unavailable", "eu-1");
        }
    }
}
