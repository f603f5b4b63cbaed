/*
 * Shows Windows Forms message boxes and hands the outcome to a callback. Each call blocks until
 * the box closes. The game's own MessageBoxButtons choice is translated to the Windows Forms one,
 * and the Windows Forms result is mapped back to the game's DialogResult before the callback runs.
 * The unqualified DialogResult and MessageBoxButtons names resolve to the types in this namespace
 * ahead of the imported Windows Forms ones, so the Windows Forms types must be written out in
 * full.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using LitJson;
using System.Windows.Forms;

namespace GrowaloneXNAEdition
{
    public class MessageBoxGrowalone
    {
        /// <summary>
        /// The box is shown even when whatComesNext is null; only the callback is skipped.
        /// </summary>
        public static void Show(string message, string title, Action whatComesNext)
        {
            System.Windows.Forms.MessageBox.Show(message, title);
            if (whatComesNext == null) return;
            whatComesNext();
        }
        public static void Show(string message, string title, Action<DialogResult> whatComesNext)
        {
            // Only an OK button is offered here, though every result is still mapped below.
            System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show(message, title, System.Windows.Forms.MessageBoxButtons.OK);
            // Starts as Invalid, so a Windows Forms result not listed below, such as None, reaches
            // the callback as Invalid.
            DialogResult d = DialogResult.Invalid;
            switch (dr)
            {
                case System.Windows.Forms.DialogResult.OK:
                    d = DialogResult.OK;
                    break;
                case System.Windows.Forms.DialogResult.Cancel:
                    d = DialogResult.Cancel;
                    break;
                case System.Windows.Forms.DialogResult.Yes:
                    d = DialogResult.Yes;
                    break;
                case System.Windows.Forms.DialogResult.No:
                    d = DialogResult.No;
                    break;
                case System.Windows.Forms.DialogResult.Abort:
                    d = DialogResult.Abort;
                    break;
                case System.Windows.Forms.DialogResult.Retry:
                    d = DialogResult.Retry;
                    break;
                case System.Windows.Forms.DialogResult.Ignore:
                    d = DialogResult.Ignore;
                    break;
            }
            if (whatComesNext == null) return;
            whatComesNext(d);
        }
        public static void Show(string message, string title, MessageBoxButtons messageBoxButtons, Action<DialogResult> whatComesNext)
        {
            // Defaults to OK, so a buttons value not handled below still shows an OK box.
            System.Windows.Forms.MessageBoxButtons mbb = System.Windows.Forms.MessageBoxButtons.OK;
            switch (messageBoxButtons)
            {
                case MessageBoxButtons.OkOnly:
                    mbb = System.Windows.Forms.MessageBoxButtons.OK;
                    break;
                case MessageBoxButtons.OkCancel:
                    mbb = System.Windows.Forms.MessageBoxButtons.OKCancel;
                    break;
                case MessageBoxButtons.YesNo:
                    mbb = System.Windows.Forms.MessageBoxButtons.YesNo;
                    break;
                case MessageBoxButtons.YesNoCancel:
                    mbb = System.Windows.Forms.MessageBoxButtons.YesNoCancel;
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    mbb = System.Windows.Forms.MessageBoxButtons.AbortRetryIgnore;
                    break;
            }
            // Blocks until the user picks a button or closes the box.
            System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show(message, title, mbb);
            DialogResult d = DialogResult.Invalid;
            switch (dr)
            {
                case System.Windows.Forms.DialogResult.OK:
                    d = DialogResult.OK;
                    break;
                case System.Windows.Forms.DialogResult.Cancel:
                    d = DialogResult.Cancel;
                    break;
                case System.Windows.Forms.DialogResult.Yes:
                    d = DialogResult.Yes;
                    break;
                case System.Windows.Forms.DialogResult.No:
                    d = DialogResult.No;
                    break;
                case System.Windows.Forms.DialogResult.Abort:
                    d = DialogResult.Abort;
                    break;
                case System.Windows.Forms.DialogResult.Retry:
                    d = DialogResult.Retry;
                    break;
                case System.Windows.Forms.DialogResult.Ignore:
                    d = DialogResult.Ignore;
                    break;
            }
            if (whatComesNext == null) return;
            whatComesNext(d);
        }
    }
}
