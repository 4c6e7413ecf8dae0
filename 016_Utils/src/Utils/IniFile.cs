using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Utils {
    /// <summary>
    /// Ini text held in memory: [Section] lines and name=value entries, names compared ignoring case,
    /// order kept. A value may hold several values ("slots") separated by commas; slot 0 is the
    /// first. A slot holding a comma, a quote or outer spaces is written in double quotes, a quote
    /// inside doubled. Booleans are written 1/0 and read from 1/0, true/false, yes/no or any number;
    /// blobs are Base64 text.
    /// </summary>
    public class IniFile {
        class Section {
            public string name;
            public List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();
        }

        readonly List<Section> sections = new List<Section>();

        public IniFile() {
        }

        public IniFile(string text) {
            Section current = null;
            foreach (string rawLine in (text ?? "").Split('\n')) {
                string line = rawLine.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                    continue;
                if (line[0] == '[' && line.EndsWith("]")) {
                    current = GetSection(line.Substring(1, line.Length - 2).Trim(), true);
                    continue;
                }
                int eq = line.IndexOf('=');
                if (current == null || eq <= 0)
                    continue;
                SetRaw(current.name, line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
            }
        }

        Section GetSection(string name, bool create) {
            Section s = sections.Find(x => string.Equals(x.name, name, StringComparison.OrdinalIgnoreCase));
            if (s == null && create) {
                s = new Section { name = name };
                sections.Add(s);
            }
            return s;
        }

        string GetRaw(string section, string name) {
            Section s = GetSection(section, false);
            if (s == null)
                return null;
            int i = s.entries.FindIndex(x => string.Equals(x.Key, name, StringComparison.OrdinalIgnoreCase));
            return i < 0 ? null : s.entries[i].Value;
        }

        void SetRaw(string section, string name, string value) {
            Section s = GetSection(section, true);
            int i = s.entries.FindIndex(x => string.Equals(x.Key, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0)
                s.entries.Add(new KeyValuePair<string, string>(name, value));
            else
                s.entries[i] = new KeyValuePair<string, string>(s.entries[i].Key, value);
        }

        static List<string> SplitSlots(string raw) {
            var slots = new List<string>();
            int i = 0;
            while (true) {
                var sb = new StringBuilder();
                while (i < raw.Length && raw[i] == ' ')
                    i++;
                if (i < raw.Length && raw[i] == '"') {
                    for (i++; i < raw.Length; i++) {
                        if (raw[i] == '"') {
                            if (i + 1 < raw.Length && raw[i + 1] == '"')
                                i++;
                            else
                                break;
                        }
                        sb.Append(raw[i]);
                    }
                    i++;
                    while (i < raw.Length && raw[i] != ',')
                        i++;
                    slots.Add(sb.ToString());
                } else {
                    int start = i;
                    while (i < raw.Length && raw[i] != ',')
                        i++;
                    slots.Add(raw.Substring(start, i - start).Trim());
                }
                if (i >= raw.Length)
                    return slots;
                i++;
            }
        }

        static string JoinSlots(List<string> slots) {
            return string.Join(",", slots.Select(v =>
                v.IndexOfAny(new[] { ',', '"' }) >= 0 || v.Trim() != v ? "\"" + v.Replace("\"", "\"\"") + "\"" : v));
        }

        string GetSlot(string section, string name, int slot) {
            string raw = GetRaw(section, name);
            if (raw == null)
                return null;
            List<string> slots = SplitSlots(raw);
            return slot < slots.Count ? slots[slot] : null;
        }

        void SetSlot(string section, string name, string value, int slot) {
            string raw = GetRaw(section, name);
            List<string> slots = raw == null ? new List<string>() : SplitSlots(raw);
            while (slots.Count <= slot)
                slots.Add("");
            slots[slot] = value ?? "";
            SetRaw(section, name, JoinSlots(slots));
        }

        public bool EntryExists(string section, string name) { return GetRaw(section, name) != null; }

        public string GetString(string section, string name, string defaultValue, int slot = 0) {
            return GetSlot(section, name, slot) ?? defaultValue;
        }

        public int GetInt(string section, string name, int defaultValue = 0, int slot = 0) {
            int value;
            string s = GetSlot(section, name, slot);
            return s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public decimal GetFloat(string section, string name, decimal defaultValue = 0, int slot = 0) {
            decimal value;
            string s = GetSlot(section, name, slot);
            return s != null && decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public bool GetBool(string section, string name, bool defaultValue = false, int slot = 0) {
            string s = GetSlot(section, name, slot);
            if (s == null)
                return defaultValue;
            switch (s.ToLowerInvariant()) {
                case "true": case "yes": return true;
                case "false": case "no": return false;
            }
            int n;
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n != 0 : defaultValue;
        }

        /// <summary>
        /// Reads an enum by its name (ignoring case) or its number.
        /// </summary>
        public T GetEnum<T>(string section, string name, T defaultValue, int slot = 0) where T : struct {
            T value;
            string s = GetSlot(section, name, slot);
            return s != null && Enum.TryParse(s, true, out value) ? value : defaultValue;
        }

        /// <summary>
        /// All slots of the entry; null when it is absent.
        /// </summary>
        public List<string> GetStringList(string section, string name) {
            string raw = GetRaw(section, name);
            return raw == null ? null : SplitSlots(raw);
        }

        public byte[] GetBlob(string section, string name) {
            string s = GetRaw(section, name);
            if (s.IsNullOrEmpty())
                return null;
            try {
                return Convert.FromBase64String(s);
            } catch (FormatException) {
                return null;
            }
        }

        /// <summary>
        /// Slots taken in pairs, text then number, e.g. "1-3,260,4-,261" gives {"1-3": 260, "4-": 261}.
        /// A pair whose number does not read is skipped; an absent entry gives defaultValue.
        /// </summary>
        public Dictionary<string, int> Get_StringIntPairsDict(string section, string name, Dictionary<string, int> defaultValue) {
            List<string> slots = GetStringList(section, name);
            if (slots == null)
                return defaultValue;
            var result = new Dictionary<string, int>();
            for (int i = 0; i + 1 < slots.Count; i += 2) {
                int n;
                if (int.TryParse(slots[i + 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                    result[slots[i]] = n;
            }
            return result;
        }

        public void SetString(string section, string name, string value, int slot = 0) { SetSlot(section, name, value, slot); }

        public void SetInt(string section, string name, int value, int slot = 0) { SetSlot(section, name, value.ToString(CultureInfo.InvariantCulture), slot); }

        public void SetFloat(string section, string name, decimal value, int slot = 0) { SetSlot(section, name, value.ToString(CultureInfo.InvariantCulture), slot); }

        public void SetBool(string section, string name, bool value, int slot = 0) { SetSlot(section, name, value ? "1" : "0", slot); }

        /// <summary>
        /// Writes the names of the values, one slot each.
        /// </summary>
        public void SetEnumList<T>(string section, string name, List<T> values) where T : struct {
            SetRaw(section, name, JoinSlots(values.Select(x => x.ToString()).ToList()));
        }

        /// <summary>
        /// Writes the format as its usual extension ("pdf"), the form GetFileType reads.
        /// </summary>
        public void SetFileType(string section, string name, FilesInfo fileInfo, FileType type) {
            SetString(section, name, fileInfo.GetExtension(type));
        }

        /// <summary>
        /// Reads a format given as an extension ("pdf", ".pdf"), a FileType name or its number.
        /// </summary>
        public FileType GetFileType(string section, string name, FilesInfo fileInfo, FileType defaultValue) {
            string s = GetString(section, name, null);
            FileType type;
            if (s.IsNullOrEmpty())
                return defaultValue;
            if (fileInfo.GetFileType("x." + s.TrimStart('.'), out type, false))
                return type;
            return GetEnum(section, name, defaultValue);
        }

        /// <summary>
        /// Copies the whole entry (every slot) from another ini; nothing happens when it is absent there.
        /// </summary>
        public void CopyEntryFrom(IniFile from, string section, string name) {
            string raw = from.GetRaw(section, name);
            if (raw != null)
                SetRaw(section, name, raw);
        }

        public IniFile Clone() { return Clone(null); }

        /// <summary>
        /// A copy of the sections whose names start with prefix (all of them for null).
        /// </summary>
        public IniFile Clone(string prefix) {
            var copy = new IniFile();
            copy.Add(this, true, prefix);
            return copy;
        }

        /// <summary>
        /// Adds the entries of another ini; existing entries are replaced only when overwrite is true.
        /// </summary>
        public void Add(IniFile other, bool overwrite) { Add(other, overwrite, null); }

        void Add(IniFile other, bool overwrite, string prefix) {
            foreach (Section s in other.sections) {
                if (prefix != null && !s.name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    continue;
                GetSection(s.name, true);
                foreach (KeyValuePair<string, string> e in s.entries)
                    if (overwrite || GetRaw(s.name, e.Key) == null)
                        SetRaw(s.name, e.Key, e.Value);
            }
        }

        public void Clear() { sections.Clear(); }

        public List<string> EnumSections(string prefix = null) {
            return sections.Where(s => prefix == null || s.name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .Select(s => s.name).ToList();
        }

        /// <summary>
        /// Entry names of a section (those starting with prefix, when given); null when the section
        /// is absent.
        /// </summary>
        public List<string> EnumNames(string section, string prefix = null) {
            Section s = GetSection(section, false);
            return s?.entries.Where(e => prefix == null || e.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .Select(e => e.Key).ToList();
        }

        public override string ToString() {
            var sb = new StringBuilder();
            foreach (Section s in sections) {
                sb.Append('[').Append(s.name).Append("]\r\n");
                foreach (KeyValuePair<string, string> e in s.entries)
                    sb.Append(e.Key).Append('=').Append(e.Value).Append("\r\n");
            }
            return sb.ToString();
        }
    }
}
