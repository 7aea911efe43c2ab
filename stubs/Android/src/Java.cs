// Stand-in for the Java runtime types of Mono.Android (Java.Lang, Java.IO, Java.Nio, Java.Interop,
// Javax.Microedition.Khronos) as the Android head calls them: plain .NET objects, no JVM behind.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    /// <summary>Base of every "Java" object: here a plain .NET object with a fake handle.</summary>
    public class Object : IDisposable, Android.Runtime.IJavaObject
    {
        private static long _nextHandle;
        private readonly IntPtr _handle = new IntPtr(System.Threading.Interlocked.Increment(ref _nextHandle));

        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        public IntPtr Handle => _handle;
        public virtual Java.Lang.Class Class => new Java.Lang.Class(GetType());
        public bool IsDisposed { get; private set; }

        public void Dispose() { Dispose(true); IsDisposed = true; GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static explicit operator string(Object value) => value?.ToString();
    }

    public sealed class Class : Object
    {
        public Class(Type type) { Type = type; }
        public Type Type { get; }
        public string Name => Type.FullName;
        public string SimpleName => Type.Name;
        public static Class FromType(Type type) => new Class(type);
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
        public StringBuilder(string value) { _sb = new System.Text.StringBuilder(value); }
        public StringBuilder Append(char c) { _sb.Append(c); return this; }
        public StringBuilder Append(string s) { _sb.Append(s); return this; }
        public StringBuilder Append(object o) { _sb.Append(o); return this; }
        public StringBuilder Append(ICharSequence s, int start, int end) { _sb.Append(s?.ToString(), start, end - start); return this; }
        public StringBuilder Insert(int offset, string s) { _sb.Insert(offset, s); return this; }
        public StringBuilder Reverse() { var a = _sb.ToString().ToCharArray(); Array.Reverse(a); _sb.Clear().Append(a); return this; }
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
        public static bool IsLetter(char c) => char.IsLetter(c);
        public static bool IsDigit(char c) => char.IsDigit(c);
        public static bool IsWhitespace(char c) => char.IsWhiteSpace(c);
        public static bool IsSpaceChar(char c) => char.IsWhiteSpace(c);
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
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
        public virtual string LocalizedMessage => Message;
        public static Throwable FromException(System.Exception e) => e as Throwable ?? new Throwable(e?.Message, e);
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception inner) : base(message, inner) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public sealed class Boolean : Object
    {
        public Boolean(bool value) { Value = value; }
        public bool Value { get; }
        public bool BooleanValue() => Value;
        public override string ToString() => Value ? "true" : "false";
    }

    public sealed class Integer : Object
    {
        public Integer(int value) { Value = value; }
        public int Value { get; }
        public int IntValue() => Value;
        public override string ToString() => Value.ToString();
    }

    public sealed class Float : Object
    {
        public Float(float value) { Value = value; }
        public float Value { get; }
        public float FloatValue() => Value;
        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        public static long NanoTime() => System.Diagnostics.Stopwatch.GetTimestamp() * (1_000_000_000L / System.Diagnostics.Stopwatch.Frequency);
    }
}

namespace Java.IO
{
    /// <summary>java.io.File over a path of this machine.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public File(File parent, string child) { Path = System.IO.Path.Combine(parent?.Path ?? string.Empty, child); }
        public File(string parent, string child) { Path = System.IO.Path.Combine(parent ?? string.Empty, child); }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);
        public string Parent => System.IO.Path.GetDirectoryName(AbsolutePath);
        public File ParentFile => Parent == null ? null : new File(Parent);
        public long Length() => System.IO.File.Exists(Path) ? new System.IO.FileInfo(Path).Length : 0;
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        public bool IsDirectory => System.IO.Directory.Exists(Path);
        public bool Mkdirs() { System.IO.Directory.CreateDirectory(Path); return true; }
        public bool Delete()
        {
            if (System.IO.File.Exists(Path)) { System.IO.File.Delete(Path); return true; }
            if (System.IO.Directory.Exists(Path)) { System.IO.Directory.Delete(Path, true); return true; }
            return false;
        }
        public File[] ListFiles() => IsDirectory
            ? Array.ConvertAll(System.IO.Directory.GetFileSystemEntries(Path), p => new File(p))
            : null;
        public override string ToString() => Path;
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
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
        public int Position() => PositionValue;
        protected int PositionValue;
        public abstract int Capacity();
        public int Remaining() => Capacity() - PositionValue;
    }

    /// <summary>A byte buffer over a managed array; views share the same bytes.</summary>
    public class ByteBuffer : Buffer
    {
        internal readonly byte[] Bytes;
        private ByteBuffer(int size) { Bytes = new byte[size]; }
        public static ByteBuffer AllocateDirect(int capacity) => new ByteBuffer(capacity);
        public static ByteBuffer Allocate(int capacity) => new ByteBuffer(capacity);
        public ByteBuffer Order(ByteOrder order) => this;
        public override int Capacity() => Bytes.Length;
        public FloatBuffer AsFloatBuffer() => new FloatBuffer(this);
        public ShortBuffer AsShortBuffer() => new ShortBuffer(this);
        public IntBuffer AsIntBuffer() => new IntBuffer(this);
        public ByteBuffer Put(byte[] src) { System.Buffer.BlockCopy(src, 0, Bytes, PositionValue, src.Length); PositionValue += src.Length; return this; }
        public Buffer Position(int newPosition) { PositionValue = newPosition; return this; }
    }

    public class FloatBuffer : Buffer
    {
        private readonly ByteBuffer _bytes;
        internal FloatBuffer(ByteBuffer bytes) { _bytes = bytes; }
        public override int Capacity() => _bytes.Capacity() / 4;
        public FloatBuffer Put(float[] src)
        {
            System.Buffer.BlockCopy(src, 0, _bytes.Bytes, PositionValue * 4, Math.Min(src.Length * 4, _bytes.Bytes.Length - PositionValue * 4));
            PositionValue += src.Length;
            return this;
        }
        public FloatBuffer Put(int index, float value) { BitConverter.TryWriteBytes(new Span<byte>(_bytes.Bytes, index * 4, 4), value); return this; }
        public float Get(int index) => BitConverter.ToSingle(_bytes.Bytes, index * 4);
        public Buffer Position(int newPosition) { PositionValue = newPosition; return this; }
    }

    public class ShortBuffer : Buffer
    {
        private readonly ByteBuffer _bytes;
        internal ShortBuffer(ByteBuffer bytes) { _bytes = bytes; }
        public override int Capacity() => _bytes.Capacity() / 2;
        public ShortBuffer Put(short[] src) { System.Buffer.BlockCopy(src, 0, _bytes.Bytes, PositionValue * 2, src.Length * 2); PositionValue += src.Length; return this; }
        public Buffer Position(int newPosition) { PositionValue = newPosition; return this; }
    }

    public class IntBuffer : Buffer
    {
        private readonly ByteBuffer _bytes;
        internal IntBuffer(ByteBuffer bytes) { _bytes = bytes; }
        public override int Capacity() => _bytes.Capacity() / 4;
        public IntBuffer Put(int[] src) { System.Buffer.BlockCopy(src, 0, _bytes.Bytes, PositionValue * 4, src.Length * 4); PositionValue += src.Length; return this; }
        public Buffer Position(int newPosition) { PositionValue = newPosition; return this; }
    }
}

namespace Java.Interop
{
    /// <summary>Marks a method exported to Java by name (used by layout onClick handlers).</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ExportFieldAttribute : Attribute
    {
        public ExportFieldAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public static class JavaObjectExtensions
    {
        /// <summary>A cast between "Java" types: here a plain .NET cast (null when it does not fit).</summary>
        public static TResult JavaCast<TResult>(this Android.Runtime.IJavaObject instance) where TResult : class, Android.Runtime.IJavaObject
            => instance as TResult;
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
