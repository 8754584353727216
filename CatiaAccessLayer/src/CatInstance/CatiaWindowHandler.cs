using Utilities;

using System;
using System.Diagnostics;
using System.Text;
using System.Threading;

using System.Runtime.InteropServices;

namespace CatiaAccessLayer.CatInstance
{
    /// <summary>
    /// CATIA'nın (CNEXT) kendi pencerelerini Windows mesajları ile cevaplar. CATIA penceresi bulunamazsa false döner
    /// </summary>
    internal static class CatiaWindowHandler
    {
        private const uint WM_SETTEXT = 0x000C;
        private const uint WM_KEYDOWN = 0x0100;
        private const uint WM_KEYUP = 0x0101;
        private const uint BM_CLICK = 0x00F5;
        private const int VK_ESCAPE = 0x1B;
        private const int IDOK = 1;
        private const int DialogWaitMilliseconds = 5000;

        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc callback, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder className, int maxCount);

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDlgItem(IntPtr dialog, int id);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, string lParam);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        private static Process GetCatiaProcess()
        {
            var processes = CatInstanceApp.GetCatiaInstances();
            return processes == null ? null : processes[0];
        }

        // CATIA process'inin açtığı diyalog penceresini bekler
        private static IntPtr WaitForDialog(Process process)
        {
            IntPtr found = IntPtr.Zero;
            var stopwatch = Stopwatch.StartNew();
            while (found == IntPtr.Zero && stopwatch.ElapsedMilliseconds < DialogWaitMilliseconds)
            {
                EnumWindows((hWnd, lParam) =>
                {
                    uint processId;
                    GetWindowThreadProcessId(hWnd, out processId);
                    var className = new StringBuilder(256);
                    GetClassName(hWnd, className, className.Capacity);
                    if (processId != process.Id || !IsWindowVisible(hWnd) || className.ToString() != "#32770") return true;
                    found = hWnd;
                    return false;
                }, IntPtr.Zero);

                if (found == IntPtr.Zero) Thread.Sleep(200);
            }

            if (found == IntPtr.Zero)
            {
                Logger.LogWarning("CATIA penceresi bulunamadı", true);
            }
            return found;
        }

        /// <summary>
        /// Instantiate From Document komutunu çalıştırır ve açılan dosya penceresine powercopy dosyasını verir
        /// </summary>
        internal static bool RunPowerCopy(string filePath)
        {
            var process = GetCatiaProcess();
            if (process == null || !CatiaCommand.RunCommand(CatiaCommand._InstantiateFromDocument)) return false;

            IntPtr dialog = WaitForDialog(process);
            if (dialog == IntPtr.Zero) return false;

            IntPtr comboBox = FindWindowEx(FindWindowEx(dialog, IntPtr.Zero, "ComboBoxEx32", null), IntPtr.Zero, "ComboBox", null);
            IntPtr fileNameBox = FindWindowEx(comboBox, IntPtr.Zero, "Edit", null);
            if (fileNameBox == IntPtr.Zero) fileNameBox = FindWindowEx(dialog, IntPtr.Zero, "Edit", null);
            if (fileNameBox == IntPtr.Zero) return false;

            SendMessage(fileNameBox, WM_SETTEXT, IntPtr.Zero, filePath);
            SendMessage(GetDlgItem(dialog, IDOK), BM_CLICK, IntPtr.Zero, null);
            return true;
        }

        /// <summary>
        /// CATIA'ya Escape gönderir, devam eden işlem iptal edilir
        /// </summary>
        internal static bool SendEscapeToCatia()
        {
            var process = GetCatiaProcess();
            if (process == null || process.MainWindowHandle == IntPtr.Zero) return false;

            SetForegroundWindow(process.MainWindowHandle);
            PostMessage(process.MainWindowHandle, WM_KEYDOWN, (IntPtr)VK_ESCAPE, IntPtr.Zero);
            PostMessage(process.MainWindowHandle, WM_KEYUP, (IntPtr)VK_ESCAPE, IntPtr.Zero);
            return true;
        }

        /// <summary>
        /// Define Contextual Links penceresini OK ile onaylar
        /// </summary>
        internal static bool DefineContextualLinks()
        {
            var process = GetCatiaProcess();
            if (process == null) return false;

            IntPtr dialog = WaitForDialog(process);
            if (dialog == IntPtr.Zero) return false;

            SendMessage(GetDlgItem(dialog, IDOK), BM_CLICK, IntPtr.Zero, null);
            return true;
        }
    }
}
