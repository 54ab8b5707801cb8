/*
 * Wraps one IPrxLog and puts a fixed prefix in front of every format string before passing the
 * call on, so one object's messages can be picked out of a shared log. The prefix is set once by
 * the constructor and never changes. There is no level or flag filtering here: every call reaches
 * the wrapped logger, and any filtering is left to that logger. The overloads that take flags do
 * exactly what the overloads without flags do.
 */
using System;
using Proxy.Interface.Log;


namespace Proxy.Log
{
    public class InstanceLogger
    {
        private IPrxLog ModuleLogger { get; set; }
        private string Prefix { get; set; }

        /// <summary>
        /// For a Foo instance whose GetHashCode is 0x1A2B, the prefix is "Foo[0x00001a2b]::". A
        /// null instance gives "unknown[0x00000000]::". Instances can share a hash code, so the
        /// number is only a hint.
        /// </summary>
        public InstanceLogger( IPrxLog moduleLogger, object classInstance )
        {
            this.ModuleLogger = moduleLogger;
            this.Prefix = String.Format( "{0}[0x{1:x8}]::", classInstance != null && classInstance.GetType() != null ? classInstance.GetType().Name : "unknown", classInstance != null ? classInstance.GetHashCode() : 0 );
        }
        /// <summary>
        /// The prefix is used exactly as given, so callers supply their own separator.
        /// </summary>
        public InstanceLogger( IPrxLog moduleLogger, string prefix )
        {
            this.ModuleLogger = moduleLogger;
            this.Prefix = prefix;
        }

        public void WriteError( string format, params object[] arguments )
        {
            this.ModuleLogger.WriteError( Prefix + format, arguments );
        }
        /// <summary>
        /// The flags are accepted but not checked, so this message is always written.
        /// </summary>
        public void WriteError( UInt64 flags, string format, params object[] arguments )
        {
            this.ModuleLogger.WriteError( Prefix + format, arguments );
        }
        public void WriteDebug( string format, params object[] arguments )
        {
            this.ModuleLogger.WriteDebug( Prefix + format, arguments );
        }
        public void WriteDebug( UInt64 flags, string format, params object[] arguments )
        {
            this.ModuleLogger.WriteDebug( Prefix + format, arguments );
        }
        public void WriteInfo( string format, params object[] arguments )
        {
            this.ModuleLogger.WriteInfo( Prefix + format, arguments );
        }
        public void WriteInfo( UInt64 flags, string format, params object[] arguments )
        {
            this.ModuleLogger.WriteInfo( Prefix + format, arguments );
        }
        public void WriteWarning( string format, params object[] arguments )
        {
            this.ModuleLogger.WriteWarning( Prefix + format, arguments );
        }
        public void WriteWarning( UInt64 flags, string format, params object[] arguments )
        {
            this.ModuleLogger.WriteWarning( Prefix + format, arguments );
        }
        public void WriteException( Exception ex )
        {
            this.ModuleLogger.WriteException( ex );
        }
        public void WriteException( UInt64 flags, Exception ex )
        {
            this.ModuleLogger.WriteException( ex );
        }
        /// <summary>
        /// Writes a header line with the byte count, then the bytes as "[xx] " groups. For example,
        /// Count 20 gives one line of 16 bytes and one line of 4.
        /// </summary>
        public void DumpHex( UInt64 flags, string dataSourceName, byte[] Data, int Offset = 0, int Count = -1 )
        {
            // Count of -1 means the rest of Data from Offset; sixteen bytes go on each line.
            if (Count == -1)
                Count = Data.Length - Offset;

            this.ModuleLogger.WriteDebug( Prefix + "dump: {0}, size: {1}", dataSourceName, Count );

            for (int i = 0; i < Count; i += 16)
            {
                System.Text.StringBuilder sbLine = new System.Text.StringBuilder();

                for (int d = 0; d < 16 && i + d < Count; d++)
                {
                    sbLine.AppendFormat( "[{0:x2}] ", Data[Offset + i + d] );
                }

                this.ModuleLogger.WriteDebug( Prefix + sbLine.ToString() );
            }
        }
    }
}
