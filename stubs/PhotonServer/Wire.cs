// Stand-in for the Photon wire protocol: a small binary encoding of the types the game sends, framed over TCP.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PhotonServer
{
    public static class Wire
    {
        // The client library sets this so tables arrive as its Hashtable type.
        public static Func<IDictionary<object, object>> NewTable = () => new Dictionary<object, object>();

        public static void Write(BinaryWriter w, object o)
        {
            switch (o)
            {
                case null: w.Write((byte)0); break;
                case int v: w.Write((byte)1); w.Write(v); break;
                case byte v: w.Write((byte)2); w.Write(v); break;
                case float v: w.Write((byte)4); w.Write(v); break;
                case double v: w.Write((byte)5); w.Write(v); break;
                case bool v: w.Write((byte)6); w.Write(v); break;
                case string v: w.Write((byte)7); w.Write(v); break;
                case Vector3 v: w.Write((byte)8); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
                case Quaternion v: w.Write((byte)9); w.Write(v.x); w.Write(v.y); w.Write(v.z); w.Write(v.w); break;
                case int[] a: w.Write((byte)10); w.Write(a.Length); foreach (int i in a) w.Write(i); break;
                case object[] a: w.Write((byte)11); w.Write(a.Length); foreach (object e in a) Write(w, e); break;
                case IDictionary<object, object> t:
                    w.Write((byte)12); w.Write(t.Count);
                    foreach (var kv in t) { Write(w, kv.Key); Write(w, kv.Value); }
                    break;
                // Only these types travel here; the Photon protocol also carries others such as
                // short, long and byte arrays, which throw in this stub.
                default: throw new ArgumentException("Cannot serialize type " + o.GetType());
            }
        }

        public static object Read(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case 0: return null;
                case 1: return r.ReadInt32();
                case 2: return r.ReadByte();
                case 4: return r.ReadSingle();
                case 5: return r.ReadDouble();
                case 6: return r.ReadBoolean();
                case 7: return r.ReadString();
                case 8: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case 9: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case 10: { var a = new int[r.ReadInt32()]; for (int i = 0; i < a.Length; i++) a[i] = r.ReadInt32(); return a; }
                case 11: { var a = new object[r.ReadInt32()]; for (int i = 0; i < a.Length; i++) a[i] = Read(r); return a; }
                case 12: { var t = NewTable(); int n = r.ReadInt32(); for (int i = 0; i < n; i++) { object k = Read(r); t[k] = Read(r); } return t; }
                default: throw new InvalidDataException("Unknown type code");
            }
        }

        // One message = object[] {op, args...}, sent as a length-prefixed frame.
        public static void Send(Stream s, params object[] msg)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(0);
            Write(w, msg);
            w.Flush();
            byte[] b = ms.ToArray();
            BitConverter.TryWriteBytes(new Span<byte>(b, 0, 4), b.Length - 4);
            lock (s) s.Write(b, 0, b.Length);
        }

        // Null at the end of the stream.
        public static object[] Receive(Stream s)
        {
            byte[] len = new byte[4];
            if (!Fill(s, len)) return null;
            byte[] b = new byte[BitConverter.ToInt32(len, 0)];
            if (!Fill(s, b)) return null;
            return (object[])Read(new BinaryReader(new MemoryStream(b)));
        }

        static bool Fill(Stream s, byte[] b)
        {
            for (int n = 0, r; n < b.Length; n += r)
                if ((r = s.Read(b, n, b.Length - n)) <= 0) return false;
            return true;
        }
    }
}
