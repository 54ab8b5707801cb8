using System;
using System.Runtime.InteropServices;

namespace Proxy.Interface.Log
{
    /// <summary>
    /// Interface to be implemented by Parent Diagnostic Log Sink.
    /// </summary>
    [ComVisible( true )]
    [InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
    [Guid( "F632355C-2910-11E2-A0AC-005056C00008" )]
    public interface IParentDiagnosticLogSink
    {
        void WriteLine( string message );
    }
}
