// PUN client stand-in: writes event contents and custom properties as typed JSON for the Photon
// relay stand-in and reads them back into the same CLR shapes, as Photon's own serialisation does.
// Every value is null or a two-item array [tag, value]:
//   "b" byte, "o" bool, "h" short, "i" int, "l" long, "f" float, "d" double, "s" string,
//   "A" object[] (items typed), "H" Hashtable ([[key, value], ...], both typed),
//   "B" byte[] (base64), "I" int[], "F" float[], "S" string[], "O" bool[].
// Enums go as their underlying integer type (Photon does the same); other types are refused.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using ExitGames.Client.Photon;

namespace PhotonStandIn
{
    internal static class PhotonCodec
    {
        internal static JsonNode Encode(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Enum)
            {
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            }
            switch (value)
            {
                case byte b: return Tag("b", b);
                case bool o: return Tag("o", o);
                case short h: return Tag("h", h);
                case int i: return Tag("i", i);
                case long l: return Tag("l", l);
                case float f: return Tag("f", f);
                case double d: return Tag("d", d);
                case string s: return Tag("s", s);
                case byte[] bytes: return Tag("B", Convert.ToBase64String(bytes));
                case int[] ints:
                    {
                        JsonArray a = new JsonArray();
                        foreach (int x in ints) a.Add(x);
                        return Tag("I", a);
                    }
                case float[] floats:
                    {
                        JsonArray a = new JsonArray();
                        foreach (float x in floats) a.Add(x);
                        return Tag("F", a);
                    }
                case string[] strings:
                    {
                        JsonArray a = new JsonArray();
                        foreach (string x in strings) a.Add(x);
                        return Tag("S", a);
                    }
                case bool[] bools:
                    {
                        JsonArray a = new JsonArray();
                        foreach (bool x in bools) a.Add(x);
                        return Tag("O", a);
                    }
                case object[] objects:
                    {
                        JsonArray a = new JsonArray();
                        foreach (object x in objects) a.Add(Encode(x));
                        return Tag("A", a);
                    }
                case Hashtable table:
                    {
                        JsonArray a = new JsonArray();
                        foreach (KeyValuePair<object, object> pair in table)
                        {
                            a.Add(new JsonArray(Encode(pair.Key), Encode(pair.Value)));
                        }
                        return Tag("H", a);
                    }
            }
            throw new ArgumentException("cannot serialize a " + value.GetType().FullName + " (Photon types only)");
        }

        internal static object Decode(JsonNode node)
        {
            JsonArray pair = node as JsonArray;
            if (pair == null || pair.Count != 2)
            {
                return null;
            }
            string tag = (string)pair[0];
            JsonNode v = pair[1];
            switch (tag)
            {
                case "b": return (byte)v;
                case "o": return (bool)v;
                case "h": return (short)v;
                case "i": return (int)v;
                case "l": return (long)v;
                case "f": return (float)v;
                case "d": return (double)v;
                case "s": return (string)v;
                case "B": return Convert.FromBase64String((string)v);
                case "I":
                    {
                        JsonArray a = v.AsArray();
                        int[] r = new int[a.Count];
                        for (int k = 0; k < r.Length; k++) r[k] = (int)a[k];
                        return r;
                    }
                case "F":
                    {
                        JsonArray a = v.AsArray();
                        float[] r = new float[a.Count];
                        for (int k = 0; k < r.Length; k++) r[k] = (float)a[k];
                        return r;
                    }
                case "S":
                    {
                        JsonArray a = v.AsArray();
                        string[] r = new string[a.Count];
                        for (int k = 0; k < r.Length; k++) r[k] = (string)a[k];
                        return r;
                    }
                case "O":
                    {
                        JsonArray a = v.AsArray();
                        bool[] r = new bool[a.Count];
                        for (int k = 0; k < r.Length; k++) r[k] = (bool)a[k];
                        return r;
                    }
                case "A":
                    {
                        JsonArray a = v.AsArray();
                        object[] r = new object[a.Count];
                        for (int k = 0; k < r.Length; k++) r[k] = Decode(a[k]);
                        return r;
                    }
                case "H":
                    {
                        Hashtable table = new Hashtable();
                        foreach (JsonNode entry in v.AsArray())
                        {
                            JsonArray kv = entry.AsArray();
                            object key = Decode(kv[0]);
                            if (key != null)
                            {
                                table[key] = Decode(kv[1]);
                            }
                        }
                        return table;
                    }
            }
            return null;
        }

        private static JsonArray Tag(string tag, JsonNode value)
        {
            return new JsonArray(JsonValue.Create(tag), value);
        }
    }
}
