/*
 * Holds, as a Unity asset, one entry per log tag with a display colour and four per-level
 * switches. LoggerUtil reads the list by position, so an entry's index, not its Tag string,
 * decides which tag bit it controls.
 */
using System.Collections.Generic;

using UnityEngine;

namespace ElroRia.SimpleLogger {
    [System.Serializable]
    public class LoggerPropertiesEntry {
        public string Tag;

        public Color Color;

        public bool Error;
        public bool Warning;

        public bool Log;
        public bool Verbose;

        public LoggerPropertiesEntry(string pTag, Color pColor, bool pError, bool pWarning, bool pLog, bool pVerbose) {
            Tag = pTag;
            Color = pColor;
            Error = pError;
            Warning = pWarning;
            Log = pLog;
            Verbose = pVerbose;
        }
    }

    [CreateAssetMenu(fileName = "LoggerSettings", menuName = "Logger Settings")]
    public class LoggerSettings : ScriptableObject {
        /// <summary>
        /// Order matters: index 0 drives Default, index 1 Server, index 2 Shop, and so on.
        /// </summary>
        [SerializeField]
        public List<LoggerPropertiesEntry> LoggerPropertiesEntries = new List<LoggerPropertiesEntry>();
    }
}
