// Stand-in for the three Windows Forms message box calls the game makes: .NET on Linux has no
// Windows Forms. It shows a real blocking box through SDL2's SDL_ShowMessageBox (the library
// MonoGame loads anyway), one button per Windows Forms button, and returns the one pressed.
using System.Runtime.InteropServices;

namespace System.Windows.Forms
{
    public enum DialogResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7,
    }

    public enum MessageBoxButtons
    {
        OK = 0,
        OKCancel = 1,
        AbortRetryIgnore = 2,
        YesNoCancel = 3,
        YesNo = 4,
        RetryCancel = 5,
    }

    public static class MessageBox
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct ButtonData
        {
            public uint flags;
            public int buttonid;
            public IntPtr text;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MessageBoxData
        {
            public uint flags;
            public IntPtr window;
            public IntPtr title;
            public IntPtr message;
            public int numbuttons;
            public IntPtr buttons;
            public IntPtr colorScheme;
        }

        [DllImport("libSDL2-2.0.so.0")]
        private static extern int SDL_ShowMessageBox(ref MessageBoxData data, out int buttonid);

        public static DialogResult Show(string text)
        {
            return Show(text, "");
        }

        public static DialogResult Show(string text, string caption)
        {
            return Show(text, caption, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            DialogResult[] results;
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: results = new[] { DialogResult.OK, DialogResult.Cancel }; break;
                case MessageBoxButtons.AbortRetryIgnore: results = new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }; break;
                case MessageBoxButtons.YesNoCancel: results = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
                case MessageBoxButtons.YesNo: results = new[] { DialogResult.Yes, DialogResult.No }; break;
                case MessageBoxButtons.RetryCancel: results = new[] { DialogResult.Retry, DialogResult.Cancel }; break;
                default: results = new[] { DialogResult.OK }; break;
            }

            var handles = new Collections.Generic.List<IntPtr>();
            IntPtr Utf8(string s)
            {
                IntPtr p = Marshal.StringToCoTaskMemUTF8(s ?? "");
                handles.Add(p);
                return p;
            }

            int size = Marshal.SizeOf<ButtonData>();
            IntPtr buttonArray = Marshal.AllocHGlobal(size * results.Length);
            try
            {
                for (int i = 0; i < results.Length; i++)
                {
                    // The first button answers Enter and the last one Escape, as Windows Forms does.
                    uint flags = (i == 0 ? 1u : 0u) | (i == results.Length - 1 ? 2u : 0u);
                    // Button labels are enum names such as OK or Yes, not the localized system
                    // texts that Windows Forms shows.
                    var button = new ButtonData { flags = flags, buttonid = (int)results[i], text = Utf8(results[i].ToString()) };
                    Marshal.StructureToPtr(button, buttonArray + i * size, false);
                }
                // Always shows the information icon, whereas Windows Forms shows no icon when Show
                // is called without a MessageBoxIcon.
                var data = new MessageBoxData
                {
                    flags = 0x40, // SDL_MESSAGEBOX_INFORMATION
                    title = Utf8(caption),
                    message = Utf8(text),
                    numbuttons = results.Length,
                    buttons = buttonArray,
                };
                // Returns None when SDL fails or reports no button, whereas Windows Forms returns
                // one of the box's own results.
                if (SDL_ShowMessageBox(ref data, out int pressed) != 0 || pressed < 0)
                    return DialogResult.None;
                return (DialogResult)pressed;
            }
            finally
            {
                Marshal.FreeHGlobal(buttonArray);
                foreach (IntPtr p in handles)
                    Marshal.FreeCoTaskMem(p);
            }
        }
    }
}
