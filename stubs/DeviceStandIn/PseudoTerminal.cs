// Stand-in part: the pseudo-terminal pair that takes the place of an analyser's USB serial port.
using System;
using System.Runtime.InteropServices;

namespace DeviceStandIn
{
    /// <summary>
    /// A pseudo-terminal pair: the host opens SlavePath as its serial port, the stand-in reads and
    /// writes the master side. The stand-in keeps the slave open itself, so the master stays usable
    /// while no host is connected.
    /// </summary>
    internal sealed class PseudoTerminal : IDisposable
    {
        private const int O_RDWR = 2;
        private const int O_NOCTTY = 0x100;
        private const int F_SETFL = 4;
        private const int O_NONBLOCK = 0x800;

        private readonly int m_master;
        private readonly int m_slave;

        public string SlavePath { get; }

        public PseudoTerminal()
        {
            m_master = posix_openpt(O_RDWR | O_NOCTTY);
            if (m_master < 0 || grantpt(m_master) != 0 || unlockpt(m_master) != 0)
            {
                throw new InvalidOperationException("no pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            }
            SlavePath = Marshal.PtrToStringAnsi(ptsname(m_master));
            m_slave = open(SlavePath, O_RDWR | O_NOCTTY);
            // raw mode, so no byte is echoed or changed before the host sets the port up
            byte[] termios = new byte[256];
            tcgetattr(m_slave, termios);
            cfmakeraw(termios);
            tcsetattr(m_slave, 0, termios);
            fcntl(m_master, F_SETFL, O_NONBLOCK);
        }

        /// <summary>
        /// Returns what the host has written, an empty array when there is nothing.
        /// </summary>
        public byte[] Read()
        {
            byte[] buffer = new byte[4096];
            int count = read(m_master, buffer, buffer.Length);
            return buffer[..Math.Max(count, 0)];
        }

        /// <summary>
        /// Bytes that do not fit while no host reads are dropped, as on a line nobody listens to.
        /// </summary>
        public void Write(byte[] data)
        {
            write(m_master, data, data.Length);
        }

        public void Dispose()
        {
            close(m_slave);
            close(m_master);
        }

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc")] private static extern int fcntl(int fd, int command, int argument);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int action, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)] private static extern int read(int fd, byte[] buffer, int count);
        [DllImport("libc", SetLastError = true)] private static extern int write(int fd, byte[] buffer, int count);
    }
}
