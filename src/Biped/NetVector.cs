/*
 * Fixed-point integer vectors for network use: Quantize or the Vector constructors scale each
 * float component by FixeNum and truncate it to an int, and DeQuantize divides back, so values
 * round-trip to within 1/500 (0.002) per component. The arithmetic operators work directly on the
 * integer components. ReadStream and WriteStream send the ints one at a time as variable-length
 * integers.
 */
using System;
using UnityEngine;

namespace Biped
{
    public struct NetVector3
    {
        public int x;
        public int y;
        public int z;

        public static NetVector3 zero = new NetVector3(0, 0, 0);

        /// <summary>
        /// Scale factor used by both quantize and dequantize, so every stored or sent value depends
        /// on it and both ends must agree on it.
        /// </summary>
        public static readonly float FixeNum = 500;
        public NetVector3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// The cast truncates toward zero: x = 1.2345 gives 617.25 and stores 617, which DeQuantize
        /// turns back into 1.234, while -0.0015 gives -0.75 and stores 0.
        /// </summary>
        public NetVector3(Vector3 v3)
        {
            this.x = (int) (v3.x * NetVector3.FixeNum);
            this.y = (int) (v3.y * NetVector3.FixeNum);
            this.z = (int) (v3.z * NetVector3.FixeNum);
        }

        public static NetVector3 Quantize(Vector3 v3)
        {
            return new NetVector3(v3);
        }

        public Vector3 DeQuantize()
        {
            // Dividing an int by the float FixeNum gives a float result, so no integer division
            // happens here.
            return new Vector3(x / NetVector3.FixeNum, y / NetVector3.FixeNum,
                z / NetVector3.FixeNum);
        }

        public override string ToString()
        {
           return System.String.Format("({0},{1},{2})"
                , x, y, z );
        }

        /// <summary>
        /// Compares the quantized ints exactly, so two Vector3 inputs such as 1.2345 and 1.2349
        /// both become 617 and compare equal after quantizing.
        /// </summary>
        public static bool operator == (NetVector3 a, NetVector3 b) {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }
    
        public static bool operator != (NetVector3 a, NetVector3 b) {
            return !(a == b);
        }

        public static NetVector3 operator + (NetVector3 a, NetVector3 b) {
            return new NetVector3(a.x + b.x, a.y + b.y, b.z + a.z);
        }

        /// <summary>
        /// Scales each already-quantized component and truncates toward zero, e.g. x = 617 times
        /// 0.5 gives 308.5 and stores 308.
        /// </summary>
        public static NetVector3 operator * (NetVector3 a, float t) {
            return new NetVector3((int)(a.x * t), (int)(a.y * t), (int)(a.z * t));
        }

        public static NetVector3 operator - (NetVector3 a, NetVector3 b) {
            return new NetVector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }
    }

    public struct NetVector2
    {
        public int x;
        public int y;

        public static NetVector2 zero = new NetVector2(0, 0);

        public static readonly float FixeNum = 500;
        public NetVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public NetVector2(Vector2 v2)
        {
            this.x = (int) (v2.x * NetVector2.FixeNum);
            this.y = (int) (v2.y * NetVector2.FixeNum);
        }

        public static NetVector2 Quantize(Vector2 v2)
        {
            return new NetVector2(v2);
        }

        public Vector2 DeQuantize()
        {
            return new Vector2(x / NetVector2.FixeNum, y / NetVector2.FixeNum
                
                );
        }

        public override string ToString()
        {
            return System.String.Format("({0},{1})"
                , x, y );
        }


        public static bool operator ==(NetVector2 a, NetVector2 b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(NetVector2 a, NetVector2 b)
        {
            return !(a == b);
        }

        public static NetVector2 operator +(NetVector2 a, NetVector2 b)
        {
            return new NetVector2(a.x + b.x, a.y + b.y);
        }

        public static NetVector2 operator *(NetVector2 a, float t)
        {
            return new NetVector2((int) (a.x * t), (int) (a.y * t));
        }

        public static NetVector2 operator -(NetVector2 a, NetVector2 b)
        {
            return new NetVector2(a.x - b.x, a.y - b.y);
        }
    }
}
