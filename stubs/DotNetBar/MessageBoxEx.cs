// Stand-in for DevComponents.DotNetBar, a commercial Windows Forms control library that no package
// registry serves. Only MessageBoxEx.Show, the one member the management program calls, is declared;
// it hands on to System.Windows.Forms.MessageBox.Show. A caller that must not wait on a modal box
// (a test) sets Handler, which then answers in its place.
using System;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public static class MessageBoxEx
    {
        /// <summary>When set, answers every Show call instead of a modal message box.</summary>
        public static Func<IWin32Window, string, string, MessageBoxButtons, MessageBoxIcon, DialogResult> Handler;

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Func<IWin32Window, string, string, MessageBoxButtons, MessageBoxIcon, DialogResult> h = Handler;
            if (h != null) return h(owner, text, caption, buttons, icon);
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        public static DialogResult Show(string text)
        {
            return Show(null, text, "", MessageBoxButtons.OK, MessageBoxIcon.None);
        }
    }
}
