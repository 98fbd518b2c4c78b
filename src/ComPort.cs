/*
 * Wraps one SerialPort for sending byte frames and reading replies. StartComPort sets up and opens
 * the port, and it must succeed before Write or Read are used; StopComPort closes it. Errors never
 * reach the caller as exceptions: StartComPort and Read return 0, and Write shows a message box.
 */
using System.IO.Ports;
using System.Windows.Forms;

namespace ComWriter
{
    public class ComPort
    {
        SerialPort sp = new SerialPort();

        public long StartComPort(int ComPortNumber, int baudrate, int databits, Parity parity, StopBits stopbits)
        {
            sp.BaudRate =  115200;
            sp.DataBits = 8;
            sp.Parity = parity;
            sp.StopBits = stopbits;
            sp.ReadBufferSize = 4096;
            sp.WriteBufferSize = 4096;
            sp.ReadTimeout = 200;
            // A ComPortNumber of 3 gives the port name COM3.
            sp.PortName = "COM" + ComPortNumber.ToString();
            try
            {
                sp.Open();
            }
            catch
            {
                // Any failure to open, such as a busy or absent port, returns 0 instead of
                // throwing; 1 means the port is open.
                return 0;
            }
            return 1;
        }
        public void StopComPort()
        {
            sp.Close();
        }

        public void Write(byte[] bytes)
        {
            try
            {
                sp.Write(bytes, 0, bytes.Length);
            }
            catch
            {
                // A failed write is only shown to the user and not rethrown, so callers cannot
                // tell it failed.
                MessageBox.Show("                      Ошибка отправки данных в дисплей.                \n" +
                                "               Проверьте подключение дисплея, настройки\n" +
                                "                                и перезапустите Утилиту.");
            }
        }
        /// <summary>
        /// Returns the count of bytes read, which may be fewer than the buffer holds, or 0 when
        /// nothing came within the 200 ms read timeout or the port failed.
        /// </summary>
        public int Read(byte[] bytes)
        {
            try
            {
                return sp.Read(bytes, 0, bytes.Length);
            }
            catch
            {
                return 0;
            }
        }
    }
}
