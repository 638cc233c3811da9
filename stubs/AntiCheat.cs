// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat): ObscuredPrefs keeps each value in
// UnityEngine.PlayerPrefs under its own key as a string: a type tag and the value's bytes, XORed
// with a stream drawn from the key, then base64 (PlayerPrefs holds text, so the bytes need a text
// form). A missing key, or one holding another type or plain text, reads as the type's default.
// DeleteAll clears PlayerPrefs as a whole. ObscuredInt / ObscuredFloat / ObscuredBool keep their
// value XORed with a per-value key in memory and convert implicitly to and from int / float / bool.
// CodeStage.AntiCheat.Detectors holds no detector (the game uses none).
// No host hooks: PlayerPrefs (and so everything saved here) is cleared by UnityEngine.Engine.Reset.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
	// resultController imports this namespace but uses none of its detectors; a namespace needs a
	// type to be seen from another assembly.
	static class NoDetectors
	{
	}
}

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		const byte IntTag = 1, FloatTag = 2, BoolTag = 3, StringTag = 4;

		public static void SetInt(string key, int value) { Save(key, IntTag, BitConverter.GetBytes(value)); }
		public static void SetFloat(string key, float value) { Save(key, FloatTag, BitConverter.GetBytes(value)); }
		public static void SetBool(string key, bool value) { Save(key, BoolTag, new byte[] { (byte)(value ? 1 : 0) }); }
		public static void SetString(string key, string value) { Save(key, StringTag, Encoding.UTF8.GetBytes(value ?? "")); }

		public static int GetInt(string key)
		{
			byte[] b = Load(key, IntTag);
			return b != null && b.Length == 4 ? BitConverter.ToInt32(b, 0) : 0;
		}

		public static float GetFloat(string key)
		{
			byte[] b = Load(key, FloatTag);
			return b != null && b.Length == 4 ? BitConverter.ToSingle(b, 0) : 0f;
		}

		public static bool GetBool(string key)
		{
			byte[] b = Load(key, BoolTag);
			return b != null && b.Length == 1 && b[0] == 1;
		}

		public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
		public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
		public static void DeleteAll() { PlayerPrefs.DeleteAll(); }

		static void Save(string key, byte tag, byte[] value)
		{
			byte[] b = new byte[value.Length + 1];
			b[0] = tag;
			Array.Copy(value, 0, b, 1, value.Length);
			PlayerPrefs.SetString(key, Convert.ToBase64String(Xor(key, b)));
		}

		// The value's bytes without the tag, or null when the key is missing or holds something else.
		static byte[] Load(string key, byte tag)
		{
			if (!PlayerPrefs.HasKey(key))
			{
				return null;
			}
			byte[] b;
			try
			{
				b = Xor(key, Convert.FromBase64String(PlayerPrefs.GetString(key)));
			}
			catch (FormatException)
			{
				return null;
			}
			if (b.Length == 0 || b[0] != tag)
			{
				return null;
			}
			byte[] value = new byte[b.Length - 1];
			Array.Copy(b, 1, value, 0, value.Length);
			return value;
		}

		// XOR with a xorshift stream seeded by the key's FNV-1a hash (stable across runs).
		static byte[] Xor(string key, byte[] data)
		{
			uint s = 2166136261;
			foreach (char c in key)
			{
				s = (s ^ c) * 16777619;
			}
			byte[] result = new byte[data.Length];
			for (int i = 0; i < data.Length; i++)
			{
				s ^= s << 13; s ^= s >> 17; s ^= s << 5;
				if (s == 0) s = 0x9E3779B9;
				result[i] = (byte)(data[i] ^ (byte)s);
			}
			return result;
		}
	}

	static class ObscuredKey
	{
		static int last = 0x2F6B3A91;
		// A fresh non-zero mask for each value written.
		public static int Next()
		{
			last = unchecked(last * 1103515245 + 12345);
			return last == 0 ? 0x5D : last;
		}
	}

	public struct ObscuredInt
	{
		readonly int hidden, key;

		public ObscuredInt(int value) { key = ObscuredKey.Next(); hidden = value ^ key; }

		public static implicit operator int(ObscuredInt o) { return o.hidden ^ o.key; }
		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static ObscuredInt operator ++(ObscuredInt o) { return new ObscuredInt((int)o + 1); }
		public override string ToString() { return ((int)this).ToString(); }
	}

	public struct ObscuredFloat
	{
		readonly int hidden, key;

		public ObscuredFloat(float value) { key = ObscuredKey.Next(); hidden = BitConverter.SingleToInt32Bits(value) ^ key; }

		public static implicit operator float(ObscuredFloat o) { return BitConverter.Int32BitsToSingle(o.hidden ^ o.key); }
		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
		public override string ToString() { return ((float)this).ToString(); }
	}

	public struct ObscuredBool
	{
		readonly int hidden, key;

		public ObscuredBool(bool value) { key = ObscuredKey.Next(); hidden = (value ? 1 : 0) ^ key; }

		public static implicit operator bool(ObscuredBool o) { return (o.hidden ^ o.key) != 0; }
		public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
		public override string ToString() { return ((bool)this).ToString(); }
	}
}
