// Stand-in for the Java runtime types of Mono.Android (Java.Lang, Java.IO, Java.Nio, Java.Interop,
// Javax.Microedition.Khronos) as the Android head calls them: plain .NET objects, no JVM behind.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    /// <summary>Base of every "Java" object: here a plain .NET object with a fake handle.</summary>
    public class Object : IDisposable, Android.Runtime.IJavaObject
    {
        public Object() { }
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Only IsDisposed is set here and no JNI handle is released, unlike Mono.Android, where
        /// Dispose frees the object's Java reference.
        /// </summary>
        public void Dispose() { Dispose(true); IsDisposed = true; GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static explicit operator string(Object value) => value?.ToString();
    }

    public interface ICharSequence : IEnumerable<char>
    {
        int Length();
        char CharAt(int index);
        ICharSequence SubSequenceFormatted(int start, int end);
        string ToString();
    }

    /// <summary>java.lang.String wrapper around a .NET string.</summary>
    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;
        public String(string value) { _value = value ?? string.Empty; }
        public int Length() => _value.Length;
        public char CharAt(int index) => _value[index];
        public ICharSequence SubSequenceFormatted(int start, int end) => new String(_value.Substring(start, end - start));
        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => _value;
        public override bool Equals(object obj) => obj is String s ? s._value == _value : obj is string t && t == _value;
        public override int GetHashCode() => _value.GetHashCode();
    }

    public sealed class StringBuilder : Object, ICharSequence
    {
        private readonly System.Text.StringBuilder _sb;
        public StringBuilder() { _sb = new System.Text.StringBuilder(); }
        public StringBuilder Append(string s) { _sb.Append(s); return this; }
        public int Length() => _sb.Length;
        public char CharAt(int index) => _sb[index];
        public ICharSequence SubSequenceFormatted(int start, int end) => new String(_sb.ToString(start, end - start));
        public IEnumerator<char> GetEnumerator() => _sb.ToString().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => _sb.ToString();
    }

    public static class Character
    {
        public static bool IsLetterOrDigit(char c) => char.IsLetterOrDigit(c);
        public static bool IsWhitespace(char c) => char.IsWhiteSpace(c);
    }

    public interface IRunnable { void Run(); }

    public class Runnable : Object, IRunnable
    {
        private readonly Action _action;
        public Runnable(Action action) { _action = action; }
        public virtual void Run() => _action?.Invoke();
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    /// <summary>
    /// This stub has no constructor, so Value is always false, unlike Java.Lang.Boolean, which is
    /// built from a bool.
    /// </summary>
    public sealed class Boolean : Object
    {
        public bool Value { get; }
        public override string ToString() => Value ? "true" : "false";
    }

    public sealed class Integer : Object
    {
        public Integer(int value) { Value = value; }
        public int Value { get; }
        public override string ToString() => Value.ToString();
    }

    public sealed class Float : Object
    {
        public Float(float value) { Value = value; }
        public float Value { get; }
        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}

namespace Java.IO
{
    /// <summary>java.io.File over a path of this machine.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);
        public bool Delete()
        {
            if (System.IO.File.Exists(Path)) { System.IO.File.Delete(Path); return true; }
            if (System.IO.Directory.Exists(Path)) { System.IO.Directory.Delete(Path, true); return true; }
            return false;
        }
        public override string ToString() => Path;
    }
}

namespace Java.Nio
{
    public sealed class ByteOrder : Java.Lang.Object
    {
        private ByteOrder(bool little) { IsLittleEndian = little; }
        public bool IsLittleEndian { get; }
        public static ByteOrder NativeOrder() => BitConverter.IsLittleEndian ? LittleEndian : BigEndian;
        public static readonly ByteOrder LittleEndian = new ByteOrder(true);
        public static readonly ByteOrder BigEndian = new ByteOrder(false);
    }

    public abstract class Buffer : Java.Lang.Object
    {
        protected int PositionValue;
        public abstract int Capacity();
    }

    /// <summary>A byte buffer over a managed array; views share the same bytes.</summary>
    public class ByteBuffer : Buffer
    {
        internal readonly byte[] Bytes;
        private ByteBuffer(int size) { Bytes = new byte[size]; }
        public static ByteBuffer AllocateDirect(int capacity) => new ByteBuffer(capacity);
        /// <summary>
        /// The order argument is ignored, unlike java.nio, which sets the buffer's byte order;
        /// floats are copied in machine order.
        /// </summary>
        public ByteBuffer Order(ByteOrder order) => this;
        public override int Capacity() => Bytes.Length;
        public FloatBuffer AsFloatBuffer() => new FloatBuffer(this);
    }

    public class FloatBuffer : Buffer
    {
        private readonly ByteBuffer _bytes;
        internal FloatBuffer(ByteBuffer bytes) { _bytes = bytes; }
        public override int Capacity() => _bytes.Capacity() / 4;
        public FloatBuffer Put(float[] src)
        {
            // Too many floats are clipped silently and the position still moves by the full
            // length, unlike java.nio, which throws BufferOverflowException.
            System.Buffer.BlockCopy(src, 0, _bytes.Bytes, PositionValue * 4, Math.Min(src.Length * 4, _bytes.Bytes.Length - PositionValue * 4));
            PositionValue += src.Length;
            return this;
        }
        public Buffer Position(int newPosition) { PositionValue = newPosition; return this; }
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ExportFieldAttribute : Attribute
    {
        /// <summary>
        /// Name has no constructor or setter here, so it stays null, unlike Java.Interop, which
        /// takes the name in its constructor.
        /// </summary>
        public string Name { get; }
    }
}

namespace Javax.Microedition.Khronos.Opengles
{
    /// <summary>The GL10 handle passed to renderers; nothing is drawn.</summary>
    public interface IGL10 { }
    internal sealed class GL10 : Java.Lang.Object, IGL10 { }
}

namespace Javax.Microedition.Khronos.Egl
{
    public interface EGLConfig { }
    internal sealed class EglConfigImpl : Java.Lang.Object, EGLConfig { }
}
