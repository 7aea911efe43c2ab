/*
 * Owns one native event queue. The constructor creates the queue with a capacity and sets its wait
 * timeout, and Dispose releases it. Pop, HasOverflown and Clear forward straight to the native
 * queue, and Handle exposes the raw handle so it can be passed to other native calls.
 */
using System;
using System.Runtime.InteropServices;
using SolbeRio.DllImports.Structs;
using Microsoft.Extensions.Logging;

namespace SolbeRio.DllImports
{
  internal class EventQueue : LibraryInvoker, IDisposable
  {
    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern void Rtc360_EventQueue_Clear(Rtc360_EventQueueHandle instance);

    /// <summary>
    /// The one-byte bool (I1) marshalling matches the native return type, not the default four-byte
    /// BOOL.
    /// </summary>
    [DllImport("libRay2API.so", ExactSpelling = true)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal static extern bool Rtc360_EventQueue_HasOverflown(Rtc360_EventQueueHandle instance);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_EventQueueHandle Rtc360_EventQueue_New(int capacity);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_Event Rtc360_EventQueue_Pop(Rtc360_EventQueueHandle instance);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern void Rtc360_EventQueue_Release(Rtc360_EventQueueHandle instance);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern void Rtc360_EventQueue_SetWaitTimeout(
      Rtc360_EventQueueHandle instance, int timeOutInMilliseconds);

    /// <summary>
    /// The defaults are a capacity of 30 and a wait timeout of 10000 milliseconds. Creation is
    /// checked before the timeout is set, and both checks are labelled .ctor.
    /// </summary>
    internal EventQueue(int capacity = 30, int waitTimeout = 10000)
      : base(AlrinorRtc.Instance.LoggerFactory.CreateLogger<EventQueue>())
    {
      Handle = Rtc360_EventQueue_New(capacity);
      CheckError(".ctor");
      Rtc360_EventQueue_SetWaitTimeout(Handle, waitTimeout);
      CheckError(".ctor");
    }

    /// <summary>
    /// Assigned once in the constructor and read-only afterwards.
    /// </summary>
    internal Rtc360_EventQueueHandle Handle { get; }

    /// <summary>
    /// Releases the handle created in the constructor. Nothing here records that this has happened,
    /// so the class's other methods keep using the same Handle afterwards.
    /// </summary>
    public void Dispose()
    {
      Rtc360_EventQueue_Release(Handle);
    }

    internal Rtc360_Event Pop()
    {
      return Rtc360_EventQueue_Pop(Handle);
    }

    internal bool HasOverflown()
    {
      return Rtc360_EventQueue_HasOverflown(Handle);
    }

    internal void Clear()
    {
      Rtc360_EventQueue_Clear(Handle);
    }
  }
}
