using System;
using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Rotation packed as its three smallest components. sel names the component of largest
    /// magnitude (0 = w, 1 = x, 2 = y, 3 = z), which is left out and rebuilt from the unit length;
    /// x, y and z hold the other three in w, x, y, z order, times FixeNum and rounded. The sign is
    /// chosen so the left-out component is positive, since q and -q are the same rotation. All zeros
    /// is the identity.
    /// </summary>
    public struct NetQuaternion
    {
        public int sel;
        public int x;
        public int y;
        public int z;

        public static NetQuaternion def = new NetQuaternion(0, 0, 0, 0);

        /// <summary>
        /// Both ends of the connection must use the same value; a kept component is off by at most
        /// 0.5 / FixeNum.
        /// </summary>
        public static readonly float FixeNum = 10000;

        public NetQuaternion(int x, int y, int z, int sel)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.sel = sel;
        }

        public static NetQuaternion Quantize(Quaternion q)
        {
            Span<float> c = stackalloc float[4] { q.w, q.x, q.y, q.z };
            float len = (float) Math.Sqrt(c[0] * c[0] + c[1] * c[1] + c[2] * c[2] + c[3] * c[3]);
            if (len <= 0f)
            {
                return def;
            }

            int big = 0;
            for (int i = 1; i < 4; i++)
            {
                if (Math.Abs(c[i]) > Math.Abs(c[big]))
                {
                    big = i;
                }
            }

            float scale = (c[big] < 0f ? -FixeNum : FixeNum) / len;
            Span<int> kept = stackalloc int[3];
            for (int i = 0, k = 0; i < 4; i++)
            {
                if (i != big)
                {
                    kept[k++] = (int) Math.Round(c[i] * scale);
                }
            }

            return new NetQuaternion(kept[0], kept[1], kept[2], big);
        }

        public Quaternion Dequantize()
        {
            Span<float> c = stackalloc float[4];
            int big = sel & 3;
            float a = x / FixeNum, b = y / FixeNum, d = z / FixeNum;
            float sum = a * a + b * b + d * d;
            for (int i = 0, k = 0; i < 4; i++)
            {
                if (i != big)
                {
                    c[i] = k == 0 ? a : k == 1 ? b : d;
                    k++;
                }
            }

            c[big] = (float) Math.Sqrt(Math.Max(0f, 1f - sum));
            return new Quaternion(c[1], c[2], c[3], c[0]);
        }

        public override string ToString()
        {
            return System.String.Format("({0},{1},{2},{3})", sel, x, y, z);
        }

        public static bool operator ==(NetQuaternion a, NetQuaternion b)
        {
            return a.sel == b.sel && a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(NetQuaternion a, NetQuaternion b)
        {
            return !(a == b);
        }
    }
}
