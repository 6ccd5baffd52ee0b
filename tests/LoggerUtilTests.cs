/*
 * Tests drive the logger through its static API and check the exact console text, tag colours,
 * error callbacks and per-tag level flags. The stub Debug writes to standard output, so Capture
 * reads what a call printed. Tests on other settings write a replacement settings file and load a
 * second, collectible copy of the library in its own AssemblyLoadContext, so that copy's static
 * constructor reads the new file. Reflection reaches that copy's types, since they differ from the
 * ones compiled against. The shipped file is then written back.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Loader;

using UnityEngine;

using Xunit;

// The tests share the console and the settings file, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElroRia.SimpleLogger.Tests {
    public class LoggerUtilTests {
        /// <summary>
        /// This is the file the stub Resources.Load resolves for "Settings/LoggerSettings".
        /// </summary>
        static readonly string SettingsFile = Path.Combine(AppContext.BaseDirectory, "Resources", "Settings", "LoggerSettings.json");

        /// <summary>
        /// Console.Out is swapped for a StringWriter while the action runs and restored in finally,
        /// so a throwing action cannot leave later tests writing into this buffer.
        /// </summary>
        static string Capture(Action action) {
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try {
                action();
            } finally {
                Console.SetOut(console);
            }

            return output.ToString();
        }

        /// <summary>
        /// Loads a second copy of the library with the settings file replaced by pJson (none when null),
        /// runs its static constructor and returns its LoggerUtil type with what that printed.
        /// </summary>
        static (Type logger, string output) LoadWithSettings(string pJson) {
            // The shipped text is read before any change so that finally can write it back even
            // when loading throws, keeping the file intact for the settings-asset test and for the
            // default copy's static constructor if it has not yet run.
            var shipped = File.ReadAllText(SettingsFile);
            try {
                if (pJson == null) File.Delete(SettingsFile);
                else File.WriteAllText(SettingsFile, pJson);
                // A separate context gives a distinct LoggerUtil type with its own static state,
                // so its static constructor runs again against the replaced file.
                var assembly = new AssemblyLoadContext(null, true).LoadFromAssemblyPath(typeof(LoggerUtil).Assembly.Location);
                var logger = assembly.GetType(typeof(LoggerUtil).FullName);
                // The static constructor is forced here, while the replacement file exists and
                // output is captured; left lazy, it would run on first call, after the shipped
                // file is back.
                var output = Capture(() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(logger.TypeHandle));
                return (logger, output);
            } finally {
                File.WriteAllText(SettingsFile, shipped);
            }
        }

        static object Call(Type pLogger, string pMethod, LoggerTags pTag, params object[] pArgs) {
            // The loaded copy has its own LoggerTags type, so the value is carried across by its
            // int value.
            var tag = Enum.ToObject(pLogger.Assembly.GetType(typeof(LoggerTags).FullName), (int) pTag);
            var args = new[] { tag }.Concat(pArgs).ToArray();
            // Reflection does not expand params, so callers pass the trailing object[] themselves,
            // and the overload is matched on the runtime types, e.g. (LoggerTags, string,
            // Object[]) for Log.
            return pLogger.GetMethod(pMethod, args.Select(arg => arg.GetType()).ToArray()).Invoke(null, args);
        }

        [Fact]
        public void ShippedSettingsEnableErrorsWarningsAndLogsForEveryTagButNoVerbose() {
            foreach (LoggerTags tag in Enum.GetValues(typeof(LoggerTags))) {
                Assert.True(LoggerUtil.IsLogErrorEnabled(tag), tag + " errors");
                Assert.True(LoggerUtil.IsLogWarningEnabled(tag), tag + " warnings");
                Assert.True(LoggerUtil.IsLogEnabled(tag), tag + " logs");
                Assert.False(LoggerUtil.IsVerboseEnabled(tag), tag + " verbose");
            }
        }

        [Fact]
        public void EachLevelPrintsThroughItsDebugCallInTheTagColour() {
            var context = new ScriptableObject();
            var output = Capture(() => {
                LoggerUtil.Log(LoggerTags.Default, "{0} and {1}", 1, "two");
                LoggerUtil.LogWarning(LoggerTags.Shop, context, "low {0}", "stock");
                LoggerUtil.LogError(LoggerTags.Server, "down");
                // No fourth line is expected: shipped settings turn verbose off for every tag.
                LoggerUtil.LogVerbose(LoggerTags.Default, "hidden");
            });

            Assert.Equal(
                "log: <color=#FFFFFFFF><b>[Default]</b> 1 and two</color>" + Environment.NewLine +
                "warning: <color=#FFFF00FF><b>[Shop]</b> low stock</color> (context: UnityEngine.ScriptableObject)" + Environment.NewLine +
                "error: <color=#FFFF80FF><b>[Server]</b> down</color>" + Environment.NewLine,
                output);
        }

        [Fact]
        public void MessageWithBracesAndNoArgsStaysAsWritten() {
            // With no arguments the message must skip formatting, since string.Format would throw
            // on these braces.
            var output = Capture(() => LoggerUtil.Log(LoggerTags.Default, "{not a format}"));

            Assert.Contains("</b> {not a format}</color>", output);
        }

        [Fact]
        public void OnErrorGetsTheRawFormat() {
            (LoggerTags tag, string format) received = default;
            // Assigning replaces any handler; resetting to null in finally keeps later LogError
            // calls from reaching this lambda.
            LoggerUtil.OnError = (tag, format) => received = (tag, format);
            try {
                Capture(() => LoggerUtil.LogError(LoggerTags.Quests, "quest {0} failed", 7));
            } finally {
                LoggerUtil.OnError = null;
            }

            Assert.Equal((LoggerTags.Quests, "quest {0} failed"), received);
        }

        [Fact]
        public void ErrorCodeIsPrintedWithoutTheCodeAndHandedToOnErrorWithCode() {
            (LoggerTags tag, string log, int code) received = default;
            LoggerUtil.OnErrorWithCode = (tag, log, code) => received = (tag, log, code);
            string output;
            try {
                output = Capture(() => LoggerUtil.LogError(LoggerTags.Server, 42, "lost {0}", "link"));
            } finally {
                LoggerUtil.OnErrorWithCode = null;
            }

            Assert.Equal("error: <color=#FFFF80FF><b>[Server]</b> lost link</color>" + Environment.NewLine, output);
            // The callback gets the formatted message prefixed with the code, while the console
            // line carries no code.
            Assert.Equal((LoggerTags.Server, "ErrorCode :42 ->lost link", 42), received);
        }

        [Fact]
        public void ShippedSettingsAssetHasOneEntryPerTagInEnumOrder() {
            var settings = Resources.Load<LoggerSettings>("Settings/LoggerSettings");

            // Order matters because an entry's position, not its Tag name, picks its bit.
            Assert.Equal(Enum.GetNames(typeof(LoggerTags)), settings.LoggerPropertiesEntries.Select(entry => entry.Tag));
        }

        [Fact]
        public void EntryPositionDecidesTheBitAndACombinedTagPassesOnAnyBit() {
            // Entry 0 (bit Default) logs in red, entry 1 (bit Server) is off, entry 2 (bit Shop) warns in blue.
            var (logger, _) = LoadWithSettings(@"{""LoggerPropertiesEntries"": [
                {""Tag"": ""Shop"", ""Color"": {""r"": 1, ""a"": 1}, ""Log"": true},
                {""Tag"": ""Default"", ""Color"": {""g"": 1, ""a"": 1}},
                {""Tag"": ""Server"", ""Color"": {""b"": 1, ""a"": 1}, ""Warning"": true}]}");

            // Default is bit 0, so entry 0 with Log true; Shop is bit 2, whose entry only warns,
            // so its log stays off.
            Assert.True((bool) Call(logger, "IsLogEnabled", LoggerTags.Default));
            Assert.False((bool) Call(logger, "IsLogEnabled", LoggerTags.Shop));
            Assert.False((bool) Call(logger, "IsLogWarningEnabled", LoggerTags.Server));
            Assert.True((bool) Call(logger, "IsLogWarningEnabled", LoggerTags.Server | LoggerTags.Shop));
            // Server has no colour, so the combined tag takes that of Shop, its lowest coloured bit.
            var output = Capture(() => {
                Call(logger, "Log", LoggerTags.Default, "n", new object[0]);
                Call(logger, "LogWarning", LoggerTags.Server | LoggerTags.Shop, "m", new object[0]);
            });
            Assert.Equal(
                "log: <color=#FF0000FF><b>[Default]</b> n</color>" + Environment.NewLine +
                "warning: <color=#0000FFFF><b>[Server, Shop]</b> m</color>" + Environment.NewLine,
                output);
        }

        [Fact]
        public void WithoutSettingsOneWarningIsPrintedAndEveryLevelStaysOff() {
            // A null argument deletes the file, so the stub Resources.Load returns null.
            var (logger, output) = LoadWithSettings(null);

            Assert.Equal("warning: Could not find <b>Resources/Settings/LoggerSettings</b>, no log will be displayed!" + Environment.NewLine, output);
            foreach (var query in new[] { "IsLogEnabled", "IsLogWarningEnabled", "IsLogErrorEnabled", "IsVerboseEnabled" }) {
                Assert.False((bool) Call(logger, query, LoggerTags.Default), query);
            }
        }
    }
}
