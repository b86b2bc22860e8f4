using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ReadOnlyIniFile
{
    /// <summary>
    /// Read-only view of an INI file. Section and key lookups are case-sensitive, and a missing or
    /// unreadable file behaves like an empty one.
    /// </summary>
    public class ReadOnlyIniFileReader
    {
        private string _iniFilePath;
        private bool _isUTF8;
        private delegate bool TryParseDelegate<T>(string value, out T parsedValue);
        private Dictionary<string, Dictionary<string, string>> _data = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// This class indentifies and reads an INI file.
        /// If the INI file do not exist, it will fun as an empty reader.
        /// </summary>
        public ReadOnlyIniFileReader(string iniFilePath, bool isUTF8 = false)
        {
            this._iniFilePath = iniFilePath;
            this._isUTF8 = isUTF8;
            Reload();
        }

        /// <summary>
        /// This methode reloads the configuration from the INI file.
        /// After the reload, all Get() methodes will reflect the most recent values.
        /// </summary>
        public void Reload()
        {
            string[] lines;
            try
            {
                if (File.Exists(this._iniFilePath))
                {
                    // Without the UTF-8 flag, ReadAllLines still detects a byte order mark and
                    // otherwise reads as UTF-8, so the flag only pins the encoding and ignores any
                    // other BOM.
                    lines = this._isUTF8 ? File.ReadAllLines(this._iniFilePath, new UTF8Encoding(false)) : File.ReadAllLines(this._iniFilePath);
                }
                else
                {
                    lines = Array.Empty<string>();
                }
            }
            catch (Exception)
            {
                lines = Array.Empty<string>();
            }

            // The parse goes into a new dictionary that replaces _data only at the end, so readers
            // never see a half-built table.
            var dictionary = new Dictionary<string, Dictionary<string, string>>();
            var section = new Dictionary<string, string>();
            var sectname = "";
            // Keys placed before any [section] header go into the section named "".
            dictionary[sectname] = section;

            foreach (var lineRaw in (lines ?? Enumerable.Empty<string>()))
            {
                string line = lineRaw.Trim();

                if ((line.Length == 0) || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }

                if (line.StartsWith("["))
                {
                    // For "[abc]x" the name is "abc" and text after ']' is dropped; "[abc" with no
                    // ']' still gives "abc".
                    int end_position = line.IndexOf(']');
                    if (end_position > 0)
                    {
                        sectname = line.Substring(1, end_position - 1);
                    }
                    else
                    {
                        sectname = line.Substring(1);
                    }

                    // A blank header such as "[ ]" maps back to the unnamed section "".
                    if (String.IsNullOrWhiteSpace(sectname))
                    {
                        sectname = "";
                    }

                    // A repeated section header merges into the earlier section. Later duplicate
                    // keys overwrite earlier ones.
                    if (dictionary.ContainsKey(sectname))
                    {
                        section = dictionary[sectname];
                    }
                    else
                    {
                        section = new Dictionary<string, string>();
                        dictionary[sectname] = section;
                    }
                }
                else
                {
                    // Only the first '=' splits the line, so "a=b=c" gives key "a" and value
                    // "b=c".
                    int equalSignPosition = line.IndexOf('=');

                    string key = "";
                    if (equalSignPosition > 0)
                    {
                        key = line.Substring(0, equalSignPosition).Trim();
                        line = line.Substring(equalSignPosition + 1);
                    }
                    else if (equalSignPosition == 0)
                    {
                        // A line such as "==x" or a line with no '=' at all is stored under key ""
                        // with the whole text as its value.
                        line = line.TrimStart('=');
                    }
                    if (String.IsNullOrWhiteSpace(key))
                    {
                        key = "";
                    }
                    section[key] = line.Trim();
                }
            }

            _data = dictionary;
        }

        /// <summary>
        /// Determines if a specific section/key combination has any value, or not.
        /// </summary>
        public bool HasEntry(string section, string key)
        {
            if (_data.ContainsKey(section))
            {
                var dict = _data[section];
                if (dict.ContainsKey(key))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the value of a specific key in a given section, or the default value if it is not present.
        /// <param name="section">Section in INI file.</param>
        /// <param name="key">Key in given section.</param>
        /// <param name="hasValue">True if the element exists and contains value, otherwise false.</param>
        /// <param name="default_value">Desired default value if given key is not present. Empty string by default.</param>
        /// </summary>
        public string GetAsString(string section, string key, out bool hasValue, string default_value = "")
        {
            hasValue = false;

            // Check section first...
            if (!_data.ContainsKey(section))
            {
                return default_value;
            }

            // ... then key
            var dict = _data[section];
            if (!dict.ContainsKey(key))
            {
                return default_value;
            }

            hasValue = true;
            return dict[key];
        }

        // private helper functions

        private T internalGetAsType<T>(string section, string key, out bool hasValue, T default_value, TryParseDelegate<T> tryParseDelegate)
        {
            string value = GetAsString(section, key, out hasValue);

            if (!hasValue)
            {
                return default_value;
            }

            // A key that is present but blank counts as absent, so hasValue is false and the
            // default is returned.
            if (String.IsNullOrWhiteSpace(value))
            {
                hasValue = false;
                return default_value;
            }

            // bool.TryParse accepts only "true" or "false" (any case). Values such as "1" or "yes"
            // fall back to the default with hasValue false.
            if (!tryParseDelegate(value, out T parsedValue))
            {
                hasValue = false;
                return default_value;
            }

            return parsedValue;
        }

        /// See at the comment above GetAsString. Same but return as Boolean.
        public bool GetAsBool(string section, string key, out bool hasValue, bool default_value = false)
        {
            return internalGetAsType(section, key, out hasValue, default_value, bool.TryParse);
        }

        /// See at the comment above GetAsString. Same but return as long.
        public long GetAsLong(string section, string key, out bool hasValue, long default_value = 0)
        {
            // long.TryParse uses the current culture, and a value that overflows long falls back
            // to the default.
            return internalGetAsType(section, key, out hasValue, default_value, long.TryParse);
        }
    }
}
