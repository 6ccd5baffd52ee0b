/*
 * Sends tagged log calls to the Unity console, filtered by level and tag using settings loaded
 * once from Resources on first use of the class. The static constructor turns each settings entry
 * into one tag bit, building four level masks and a bit-to-colour map. The public overloads format
 * their arguments and then call the private Log, which checks the level's mask, wraps the text in
 * colour and bold rich-text tags and calls Debug. Without DEBUG or WEB_DEBUG, console output is
 * compiled away, but LogError still notifies OnError or OnErrorWithCode.
 */
using System;
using System.Collections.Generic;

using Diagnostics = System.Diagnostics;

using UnityEngine;

using Object = UnityEngine.Object;

namespace ElroRia.SimpleLogger {
    public enum ELogUtilType {
        Log,
        Warning,
        Error,
        Verbose
    }

    /// <summary>
    /// Each tag is one bit, so tags can be OR-ed together; bit n matches settings entry n, e.g.
    /// Shop (0x4, bit 2) is driven by the third entry.
    /// </summary>
    [Flags]
    public enum LoggerTags {
        Default = 0x00001,
        Server = 0x00002,
        Shop = 0x00004,
        Tracking = 0x00008,
        Inventory = 0x00010,
        Animation = 0x00020,
        AssetBundle = 0x00040,
        Skills = 0x00080,
        Tutorial = 0x00100,
        UserInterface = 0x00200,
        Quests = 0x00400,
        VFX = 0x00800,
        Balancing = 0x01000,
        Combat = 0x02000,
        Bot = 0x04000,
        Pooling = 0x08000,
        Sounds = 0x10000,
        Localization = 0x20000,
        Recount = 0x40000,
        Notifications = 0x80000,
        Events = 0x100000,
        CORE = 0x200000,
        Alliance = 0x400000,
        SocialConnect = 0x800000,
        PvP = 0x1000000
    }

    public static class LoggerUtil {
        /// <summary>
        /// For entry i, bit 1 &lt;&lt; i is OR-ed into the mask of every level the entry enables,
        /// so entry 2 with Error and Log set adds Shop to _loggableErrors and _loggableLogs.
        /// Missing settings leave every mask zero, so nothing reaches the console, though LogError
        /// callbacks still fire.
        /// </summary>
        static LoggerUtil() {
            _loggerSettings = Resources.Load<LoggerSettings>("Settings/LoggerSettings");

            if (_loggerSettings != null) {
                for (var i = 0; i < _loggerSettings.LoggerPropertiesEntries.Count; i++) {
                    var entry = _loggerSettings.LoggerPropertiesEntries[i];
                    if (entry.Error) {
                        var number = 1 << i;
                        _loggableErrors |= (LoggerTags) number;
                        // The first enabled level stores the colour; later levels of the same
                        // entry skip Add, which would throw on the duplicate key.
                        if (!colorDict.ContainsKey(number))
                            colorDict.Add(number, entry.Color);
                    }

                    if (entry.Warning) {
                        var number = 1 << i;
                        _loggableWarnings |= (LoggerTags) number;
                        if (!colorDict.ContainsKey(number))
                            colorDict.Add(number, entry.Color);
                    }

                    if (entry.Log) {
                        var number = 1 << i;
                        _loggableLogs |= (LoggerTags) number;
                        if (!colorDict.ContainsKey(number))
                            colorDict.Add(number, entry.Color);
                    }

                    if (entry.Verbose) {
                        var number = 1 << i;
                        _loggableVerboses |= (LoggerTags) number;
                        if (!colorDict.ContainsKey(number))
                            colorDict.Add(number, entry.Color);
                    }
                }
            } else {
                Debug.LogWarning("Could not find <b>Resources/Settings/LoggerSettings</b>, no log will be displayed!");
            }
        }

        /// <summary>
        /// Returns the colour of the lowest set bit that has one, as RRGGBBAA hex for a rich-text
        /// colour tag. Example: Server | Shop (0x6) checks bit 1 first, so Server's colour wins if
        /// stored. Entries with no enabled level store no colour; when no bit has one, white is
        /// used.
        /// </summary>
        static string GetColor(LoggerTags pTag) {
            for (var i = 0; i < Enum.GetValues(typeof(LoggerTags)).Length; i++) {
                var mask = (LoggerTags) (1 << i);
                if ((mask & pTag) != 0) {
                    if (colorDict.TryGetValue((int) mask, out var clr)) {
                        return ColorUtility.ToHtmlStringRGBA(clr);
                    }
                }
            }

            return ColorUtility.ToHtmlStringRGBA(Color.white);
        }

        /// <summary>
        /// True when any bit of the tag is enabled, so a combined tag passes if one of its tags
        /// allows the level; a zero tag is always false.
        /// </summary>
        public static bool IsLogEnabled(LoggerTags loggingTag) {
            return (_loggableLogs & loggingTag) != 0;
        }

        public static bool IsLogWarningEnabled(LoggerTags loggingTag) {
            return (_loggableWarnings & loggingTag) != 0;
        }

        public static bool IsLogErrorEnabled(LoggerTags loggingTag) {
            return (_loggableErrors & loggingTag) != 0;
        }

        public static bool IsVerboseEnabled(LoggerTags loggingTag) {
            return (_loggableVerboses & loggingTag) != 0;
        }

        /// <summary>
        /// With no arguments the text is returned untouched, so literal braces in a plain message
        /// don't make string.Format throw.
        /// </summary>
        static string FormatString(string format, params object[] args) {
            var log = format;
            if (args.Length > 0) {
                log = string.Format(format, args);
            }

            return log;
        }

        /// <summary>
        /// The call survives when either symbol is defined at the call site. The text is wrapped in
        /// a colour tag holding GetColor's hex plus a bold [Tag] prefix; a combined tag prints its
        /// flag names, e.g. [Server, Shop].
        /// </summary>
        [Diagnostics.Conditional("WEB_DEBUG")]
        [Diagnostics.Conditional("DEBUG")]
        static void Log(LoggerTags loggingTag, ELogUtilType logUtilType, string message, Object contextObj = null) {
            switch (logUtilType) {
                case ELogUtilType.Verbose:
                    if (IsVerboseEnabled(loggingTag)) {
                        // Unity's overloaded != treats a destroyed object as null, so such a
                        // context takes the call without one.
                        if (contextObj != null) {
                            Debug.Log("<color=#" + GetColor(loggingTag) + "><b>[" + loggingTag + "]</b> " + message + "</color>", contextObj);
                        } else {
                            Debug.Log("<color=#" + GetColor(loggingTag) + "><b>[" + loggingTag + "]</b> " + message + "</color>");
                        }
                    }
                    break;
                case ELogUtilType.Log:
                    if (IsLogEnabled(loggingTag)) {
                        if (contextObj != null) {
                            Debug.Log("<color=#" + GetColor(loggingTag) + "><b>[" + loggingTag + "]</b> " + message + "</color>", contextObj);
                        } else {
                            Debug.Log("<color=#" + GetColor(loggingTag) + "><b>[" + loggingTag + "]</b> " + message + "</color>");
                        }
                    }
                    break;
                case ELogUtilType.Warning:
                    if (IsLogWarningEnabled(loggingTag)) {
                        if (contextObj != null) {
                            Debug.LogWarning("<color=#" + GetColor(loggingTag) + "><b>[" + loggingTag + "]</b> " + message + "</color>", contextObj);
                        } else {
                            Debug.LogWarning("<color=#" + GetColor(loggingTag) + "><b>[" + loggingTag + "]</b> " + message + "</color>");
                        }
                    }
                    break;
                case ELogUtilType.Error:
                    if (IsLogErrorEnabled(loggingTag)) {
                        if (contextObj != null) {
                            Debug.LogError("<color=#" + GetColor(loggingTag) + "><b>[" + loggingTag + "]</b> " + message + "</color>", contextObj);
                        } else {
                            Debug.LogError("<color=#" + GetColor(loggingTag) + "><b>[" + loggingTag + "]</b> " + message + "</color>");
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Conditional removes the whole call, including FormatString and argument evaluation, from
        /// builds lacking both symbols.
        /// </summary>
        [Diagnostics.Conditional("DEBUG")]
        [Diagnostics.Conditional("WEB_DEBUG")]
        public static void LogVerbose(LoggerTags loggingTag, string format, params object[] args) {
            Log(loggingTag, ELogUtilType.Verbose, FormatString(format, args));
        }

        [Diagnostics.Conditional("DEBUG")]
        [Diagnostics.Conditional("WEB_DEBUG")]
        public static void Log(LoggerTags loggingTag, string format, params object[] args) {
            Log(loggingTag, ELogUtilType.Log, FormatString(format, args));
        }

        [Diagnostics.Conditional("DEBUG")]
        [Diagnostics.Conditional("WEB_DEBUG")]
        public static void LogWarning(LoggerTags loggingTag, string format, params object[] args) {
            Log(loggingTag, ELogUtilType.Warning, FormatString(format, args));
        }

        /// <summary>
        /// Not conditional: the inner Log call still vanishes without the symbols, but OnError
        /// fires in every build. Subscribers get the raw format string, not the message with
        /// arguments filled in.
        /// </summary>
        public static void LogError(LoggerTags loggingTag, string format, params object[] args) {
            Log(loggingTag, ELogUtilType.Error, FormatString(format, args));
            if (OnError != null) OnError(loggingTag, format);
        }

        [Diagnostics.Conditional("DEBUG")]
        [Diagnostics.Conditional("WEB_DEBUG")]
        public static void LogVerbose(LoggerTags loggingTag, Object contextObj, string format, params object[] args) {
            Log(loggingTag, ELogUtilType.Verbose, FormatString(format, args), contextObj);
        }

        [Diagnostics.Conditional("DEBUG")]
        [Diagnostics.Conditional("WEB_DEBUG")]
        public static void Log(LoggerTags loggingTag, Object contextObj, string format, params object[] args) {
            Log(loggingTag, ELogUtilType.Log, FormatString(format, args), contextObj);
        }

        [Diagnostics.Conditional("DEBUG")]
        [Diagnostics.Conditional("WEB_DEBUG")]
        public static void LogWarning(LoggerTags loggingTag, Object contextObj, string format, params object[] args) {
            Log(loggingTag, ELogUtilType.Warning, FormatString(format, args), contextObj);
        }

        public static void LogError(LoggerTags loggingTag, Object contextObj, string format, params object[] args) {
            Log(loggingTag, ELogUtilType.Error, FormatString(format, args), contextObj);
            if (OnError != null) OnError(loggingTag, format);
        }

        /// <summary>
        /// The console shows the formatted message without the code, while OnErrorWithCode gets it
        /// prefixed, e.g. code 42 and text x give ErrorCode :42 -&gt;x, plus the code itself. No
        /// OnError call is made here.
        /// </summary>
        public static void LogError(LoggerTags loggingTag, int pErrorCode, string format, params object[] args) {
            var log = FormatString(format, args);
            log = "ErrorCode :" + pErrorCode + " ->" + log;
            Log(loggingTag, ELogUtilType.Error, FormatString(format, args), null);
            if (OnErrorWithCode != null) OnErrorWithCode(loggingTag, log, pErrorCode);
        }

        /// <summary>
        /// Public static fields: assigning with = replaces every other handler, so subscribers add
        /// with +=.
        /// </summary>
        public static Action<LoggerTags, string> OnError;
        public static Action<LoggerTags, string, int> OnErrorWithCode;

        /// <summary>
        /// Keyed by the single-bit tag value as int. Static field initializers run before the
        /// static constructor body, so the dictionary exists when the constructor fills it.
        /// </summary>
        static Dictionary<int, Color> colorDict = new Dictionary<int, Color>();

        static LoggerSettings _loggerSettings;
        /// <summary>
        /// One bit per settings entry whose switch for this level is on; zero unless the
        /// constructor sets bits.
        /// </summary>
        static LoggerTags _loggableErrors;
        static LoggerTags _loggableWarnings;
        static LoggerTags _loggableLogs;
        static LoggerTags _loggableVerboses;
    }
}
