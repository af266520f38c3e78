// Stand-in for UnityEngine.WWW: reads a local file ("file://" URL or a plain path). The read is done
// on the next frame (a coroutine yielding it resumes then); a caller that waits on isDone without
// yielding sees it done from its second look on. Other URLs fail: there is no network.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : YieldInstruction, IDisposable
    {
        readonly byte[] m_Bytes = new byte[0];
        readonly string m_Error;
        readonly int m_Frame;
        bool m_Polled;

        public WWW(string url)
        {
            m_Frame = Host.FrameCount;
            string path = url.StartsWith("file://", StringComparison.Ordinal) ? url.Substring(7) : url;
            if (url.Contains("://") && !url.StartsWith("file://", StringComparison.Ordinal))
                m_Error = "Cannot resolve destination host";
            else if (!File.Exists(path))
                m_Error = "Couldn't open file " + path;
            else
                m_Bytes = File.ReadAllBytes(path);
        }

        public bool isDone
        {
            get
            {
                if (Host.FrameCount > m_Frame || m_Polled) return true;
                m_Polled = true;
                return false;
            }
        }

        public byte[] bytes { get { return m_Bytes; } }
        public string error { get { return m_Error; } }

        internal override bool KeepWaiting { get { return Host.FrameCount <= m_Frame; } }

        void IDisposable.Dispose() { }
    }
}
