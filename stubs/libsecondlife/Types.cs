// Replacement for the value types and helpers of the libsecondlife client library (not served by
// any registry). Written from what the program's code calls; the arithmetic is real.
using System;
using System.Text;

namespace libsecondlife
{
    public class LLUUID
    {
        private readonly byte[] data = new byte[16];

        public static readonly LLUUID Zero = new LLUUID(new byte[16]);

        public LLUUID(byte[] bytes)
        {
            Array.Copy(bytes, data, 16);
        }

        public LLUUID(string text)
        {
            string hex = text.Trim().Replace("-", "");
            if (hex.Length != 32)
                throw new FormatException("not a key: " + text);
            for (int i = 0; i < 16; i++)
                data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
        }

        public LLUUID(ulong value)
        {
            for (int i = 0; i < 8; i++)
                data[15 - i] = (byte)(value >> (i * 8));
        }

        public static LLUUID Random()
        {
            return new LLUUID(Guid.NewGuid().ToByteArray());
        }

        public byte[] GetBytes()
        {
            return (byte[])data.Clone();
        }

        public static explicit operator LLUUID(string text)
        {
            return new LLUUID(text);
        }

        public static bool operator ==(LLUUID a, LLUUID b)
        {
            if (ReferenceEquals(a, b)) return true;
            if ((object)a == null || (object)b == null) return false;
            for (int i = 0; i < 16; i++)
                if (a.data[i] != b.data[i]) return false;
            return true;
        }

        public static bool operator !=(LLUUID a, LLUUID b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == (obj as LLUUID);
        }

        public override int GetHashCode()
        {
            return BitConverter.ToInt32(data, 0) ^ BitConverter.ToInt32(data, 12);
        }

        public override string ToString()
        {
            string hex = BitConverter.ToString(data).Replace("-", "").ToLower();
            return hex.Substring(0, 8) + "-" + hex.Substring(8, 4) + "-" + hex.Substring(12, 4) + "-" + hex.Substring(16, 4) + "-" + hex.Substring(20);
        }
    }

    public struct LLVector3
    {
        public float X, Y, Z;

        public static readonly LLVector3 Zero = new LLVector3(0, 0, 0);

        public LLVector3(float x, float y, float z)
        {
            X = x; Y = y; Z = z;
        }

        public static float Dist(LLVector3 a, LLVector3 b)
        {
            LLVector3 d = a - b;
            return (float)Math.Sqrt(d.X * d.X + d.Y * d.Y + d.Z * d.Z);
        }

        public static LLVector3 operator +(LLVector3 a, LLVector3 b) { return new LLVector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static LLVector3 operator -(LLVector3 a, LLVector3 b) { return new LLVector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static bool operator ==(LLVector3 a, LLVector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(LLVector3 a, LLVector3 b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is LLVector3 && this == (LLVector3)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }
        public override string ToString() { return "<" + X + ", " + Y + ", " + Z + ">"; }
    }

    public struct LLVector3d
    {
        public double X, Y, Z;

        public static readonly LLVector3d Zero = new LLVector3d(0, 0, 0);

        public LLVector3d(double x, double y, double z)
        {
            X = x; Y = y; Z = z;
        }
    }

    public struct LLVector4
    {
        public float X, Y, Z, S;

        public LLVector4(float x, float y, float z, float s)
        {
            X = x; Y = y; Z = z; S = s;
        }
    }

    public struct LLQuaternion
    {
        public float X, Y, Z, W;

        public static readonly LLQuaternion Identity = new LLQuaternion(0, 0, 0, 1);

        public LLQuaternion(float x, float y, float z, float w)
        {
            X = x; Y = y; Z = z; W = w;
        }

        public static LLQuaternion operator *(LLQuaternion a, LLQuaternion b)
        {
            return new LLQuaternion(
                a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
                a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
                a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
                a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
        }

        public static bool operator ==(LLQuaternion a, LLQuaternion b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
        public static bool operator !=(LLQuaternion a, LLQuaternion b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is LLQuaternion && this == (LLQuaternion)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode() ^ W.GetHashCode(); }
    }

    public struct LLColor
    {
        public float R, G, B, A;

        public static readonly LLColor Black = new LLColor(0, 0, 0, 1);

        public LLColor(float r, float g, float b, float a)
        {
            R = r; G = g; B = b; A = a;
        }
    }

    public static class Helpers
    {
        /// <summary>A text field as sent on the wire: UTF-8 with a closing NUL.</summary>
        public static byte[] StringToField(string text)
        {
            return Encoding.UTF8.GetBytes(text + "\0");
        }

        public static string FieldToUTF8String(byte[] field)
        {
            return Encoding.UTF8.GetString(field).TrimEnd('\0');
        }

        /// <summary>The password hash the login takes: "$1$" and 32 hex digits of MD5.</summary>
        public static string MD5(string text)
        {
            byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
            return "$1$" + BitConverter.ToString(hash).Replace("-", "").ToLower();
        }

        public static float ByteToFloat(byte value, float lower, float upper)
        {
            return lower + (upper - lower) * value / 255f;
        }

        public static ulong BytesToUInt64(byte[] bytes)
        {
            ulong value = 0;
            for (int i = 0; i < 8; i++)
                value = (value << 8) | bytes[i];
            return value;
        }
    }
}
