// Stands in for the JSON plug-in the scripts were written against: one JSON value (object, array,
// string, number, bool or null) with a parser, a printer and the project's lookup helpers.
// An object keeps its fields in order in `keys` and `list`; the same key may appear twice.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Parses JSON text by recursive descent into a temporary value whose parts the constructor then
/// takes over, and text that fails to parse is only logged as a warning, leaving a NULL value.
/// Objects and arrays hold their elements in list, and objects keep keys parallel to it by index,
/// which AddField, SetField and RemoveAt keep in step. Numbers are stored as a double and printed
/// without a fraction when they are whole.
/// </summary>
public class JSONObject {
	/// <summary>
	/// There is no BAKED member here, unlike the plug-in, whose BAKED type holds ready-made JSON
	/// text that is printed as it stands.
	/// </summary>
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public bool b;
	double num;

	public float n { get { return (float)num; } }
	public bool IsArray { get { return type == Type.ARRAY; } }
	public bool IsNumber { get { return type == Type.NUMBER; } }
	public int Count { get { return list == null ? 0 : list.Count; } }

	public JSONObject() {}

	public JSONObject(Type t) {
		type = t;
		if (t == Type.OBJECT || t == Type.ARRAY) list = new List<JSONObject>();
		if (t == Type.OBJECT) keys = new List<string>();
	}

	public JSONObject(string json) {
		if (string.IsNullOrWhiteSpace(json)) return;
		try {
			var p = new Parser { s = json };
			JSONObject v = p.Value();
			p.SkipSpace();
			if (p.i < json.Length) throw p.Fail("unexpected text after the value");
			type = v.type; list = v.list; keys = v.keys; str = v.str; num = v.num; b = v.b;
		} catch (FormatException e) {
			Debug.LogWarning("JSONObject: " + e.Message);
		}
	}

	// The scripts pass no depth limit (-2) and no strictness.
	public JSONObject(string json, int maxDepth, bool storeExcessLevels, bool strict) : this(json) {}

	static JSONObject StringValue(string s) {
		return s == null ? new JSONObject() : new JSONObject { type = Type.STRING, str = s };
	}
	static JSONObject NumberValue(double d) { return new JSONObject { type = Type.NUMBER, num = d }; }
	static JSONObject BoolValue(bool v) { return new JSONObject { type = Type.BOOL, b = v }; }

	// ---- fields and elements ----

	public JSONObject GetField(string key) {
		if (type != Type.OBJECT || keys == null) return null;
		int i = keys.IndexOf(key);
		return i < 0 ? null : list[i];
	}

	public bool HasField(string key) { return GetField(key) != null; }

	public void AddField(string key, JSONObject obj) {
		if (type != Type.OBJECT) {
			keys = new List<string>();
			if (type == Type.ARRAY) for (int i = 0; i < list.Count; i++) keys.Add(i.ToString(CultureInfo.InvariantCulture));
			else list = new List<JSONObject>();
			type = Type.OBJECT;
		}
		keys.Add(key);
		list.Add(obj ?? new JSONObject());
	}
	public void AddField(string key, string val) { AddField(key, StringValue(val)); }
	public void AddField(string key, int val) { AddField(key, NumberValue(val)); }
	public void AddField(string key, bool val) { AddField(key, BoolValue(val)); }

	public void SetField(string key, JSONObject obj) {
		int i = type == Type.OBJECT && keys != null ? keys.IndexOf(key) : -1;
		if (i < 0) AddField(key, obj);
		else list[i] = obj ?? new JSONObject();
	}

	public void RemoveField(string key) {
		if (type != Type.OBJECT || keys == null) return;
		for (int i = keys.Count - 1; i >= 0; i--)
			if (keys[i] == key) RemoveAt(i);
	}

	public void Add(JSONObject obj) {
		if (type == Type.NULL) { type = Type.ARRAY; list = list ?? new List<JSONObject>(); keys = null; }
		list.Add(obj ?? new JSONObject());
	}
	public void Add(string val) { Add(StringValue(val)); }

	public void Clear() {
		type = Type.NULL;
		if (list != null) list.Clear();
		if (keys != null) keys.Clear();
		str = null; num = 0; b = false;
	}

	public JSONObject Copy() {
		var c = new JSONObject { type = type, str = str, num = num, b = b };
		if (keys != null) c.keys = new List<string>(keys);
		if (list != null) {
			c.list = new List<JSONObject>(list.Count);
			foreach (JSONObject e in list) c.list.Add(e.Copy());
		}
		return c;
	}

	// Appends the other object's fields.
	public void Absorb(JSONObject obj) {
		for (int i = 0; i < obj.Count; i++) AddField(obj.keys[i], obj.list[i]);
	}

	void RemoveAt(int i) {
		list.RemoveAt(i);
		if (type == Type.OBJECT && keys != null) keys.RemoveAt(i);
	}

	// Removes every element that has a field `key` whose plain value is `value`.
	public bool TryRemoveElementContaining(string key, string value) {
		bool removed = false;
		if (list == null) return false;
		for (int i = list.Count - 1; i >= 0; i--) {
			JSONObject f = list[i].GetField(key);
			if (f != null && f.ToStringPlain() == value) { RemoveAt(i); removed = true; }
		}
		return removed;
	}

	public bool TryGetElementContaining(string key, string value, out JSONObject element) {
		element = null;
		if (list == null) return false;
		foreach (JSONObject e in list) {
			JSONObject f = e.GetField(key);
			if (f != null && f.ToStringPlain() == value) { element = e; return true; }
		}
		return false;
	}

	public static bool TryGetField(JSONObject json, string key, out JSONObject field) {
		field = json == null ? null : json.GetField(key);
		return field != null;
	}

	public static bool TryGetFieldString(JSONObject json, string key, out string value) {
		JSONObject f;
		bool ok = TryGetField(json, key, out f) && f.type == Type.STRING;
		value = ok ? f.str : null;
		return ok;
	}

	public static bool TryGetFieldInt(JSONObject json, string key, out int value) {
		JSONObject f;
		bool ok = TryGetField(json, key, out f) && f.type == Type.NUMBER;
		value = ok ? (int)f.num : 0;
		return ok;
	}

	public static bool TryGetFieldBool(JSONObject json, string key, out bool value) {
		JSONObject f;
		bool ok = TryGetField(json, key, out f) && f.type == Type.BOOL;
		value = ok && f.b;
		return ok;
	}

	public static bool TryGetFieldBool(JSONObject json, string key) {
		bool value;
		TryGetFieldBool(json, key, out value);
		return value;
	}

	// ---- printing ----

	public override string ToString() {
		var sb = new StringBuilder();
		Write(sb);
		return sb.ToString();
	}

	// The scripts print compact JSON only.
	public string Print(bool pretty) { return ToString(); }

	// The value without JSON quoting: 5, abc, true; empty for null; JSON text for containers.
	public string ToStringPlain() {
		switch (type) {
			case Type.STRING: return str;
			case Type.NUMBER: return NumberText();
			case Type.BOOL: return b ? "true" : "false";
			case Type.NULL: return string.Empty;
			default: return ToString();
		}
	}

	string NumberText() {
		if (num == Math.Floor(num) && Math.Abs(num) < 1e15) return ((long)num).ToString(CultureInfo.InvariantCulture);
		return num.ToString("R", CultureInfo.InvariantCulture);
	}

	void Write(StringBuilder sb) {
		switch (type) {
			case Type.STRING: Quote(sb, str); return;
			case Type.NUMBER: sb.Append(NumberText()); return;
			case Type.BOOL: sb.Append(b ? "true" : "false"); return;
			case Type.NULL: sb.Append("null"); return;
		}
		bool isObject = type == Type.OBJECT;
		sb.Append(isObject ? '{' : '[');
		int count = Count;
		for (int i = 0; i < count; i++) {
			if (i > 0) sb.Append(',');
			if (isObject) {
				Quote(sb, keys[i]);
				sb.Append(':');
			}
			list[i].Write(sb);
		}
		sb.Append(isObject ? '}' : ']');
	}

	static void Quote(StringBuilder sb, string s) {
		sb.Append('"');
		foreach (char c in s ?? string.Empty) {
			switch (c) {
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
					else sb.Append(c);
					break;
			}
		}
		sb.Append('"');
	}

	// ---- parsing (recursive descent) ----

	class Parser {
		public string s;
		public int i;

		public FormatException Fail(string what) { return new FormatException(what + " at " + i); }

		public void SkipSpace() { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

		public JSONObject Value() {
			SkipSpace();
			if (i >= s.Length) throw Fail("unexpected end");
			char c = s[i];
			if (c == '{') return ReadObject();
			if (c == '[') return ReadArray();
			if (c == '"') return StringValue(ReadString());
			if (Literal("true")) return BoolValue(true);
			if (Literal("false")) return BoolValue(false);
			if (Literal("null")) return new JSONObject();
			return NumberValue(ReadNumber());
		}

		JSONObject ReadObject() {
			var o = new JSONObject(Type.OBJECT);
			i++;
			SkipSpace();
			if (i < s.Length && s[i] == '}') { i++; return o; }
			while (true) {
				SkipSpace();
				if (i >= s.Length || s[i] != '"') throw Fail("expected a field name");
				string key = ReadString();
				SkipSpace();
				Expect(':');
				o.keys.Add(key);
				o.list.Add(Value());
				SkipSpace();
				if (i < s.Length && s[i] == ',') { i++; continue; }
				Expect('}');
				return o;
			}
		}

		JSONObject ReadArray() {
			var a = new JSONObject(Type.ARRAY);
			i++;
			SkipSpace();
			if (i < s.Length && s[i] == ']') { i++; return a; }
			while (true) {
				a.list.Add(Value());
				SkipSpace();
				if (i < s.Length && s[i] == ',') { i++; continue; }
				Expect(']');
				return a;
			}
		}

		void Expect(char c) {
			if (i >= s.Length || s[i] != c) throw Fail("expected '" + c + "'");
			i++;
		}

		bool Literal(string word) {
			if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0) return false;
			i += word.Length;
			return true;
		}

		string ReadString() {
			var sb = new StringBuilder();
			i++;
			while (true) {
				if (i >= s.Length) throw Fail("unterminated string");
				char c = s[i++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (i >= s.Length) throw Fail("unterminated string");
				char e = s[i++];
				switch (e) {
					case '"': case '\\': case '/': sb.Append(e); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'u':
						int code;
						if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
							throw Fail("bad \\u escape");
						sb.Append((char)code);
						i += 4;
						break;
					default: throw Fail("bad escape");
				}
			}
		}

		double ReadNumber() {
			int start = i;
			while (i < s.Length && "+-.eE0123456789".IndexOf(s[i]) >= 0) i++;
			double d;
			if (i == start || !double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				throw Fail("unexpected character");
			return d;
		}
	}
}
