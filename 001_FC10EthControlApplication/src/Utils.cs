/*
 * Small shared helpers for converting between strings and UTF-8 bytes and for showing a blocking
 * dialog.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace FC10Eth_Control_Application {
    public static class Utils {
        public static byte[] StringToByteArray(String str) {
            UTF8Encoding enc = new UTF8Encoding();
            return enc.GetBytes(str);
        }

        /// <summary>
        /// With the default UTF8Encoding, invalid byte sequences become U+FFFD replacement
        /// characters instead of throwing.
        /// </summary>
        public static String ByteArrayToString(byte[] input) {
            UTF8Encoding enc = new UTF8Encoding();
            string str = enc.GetString(input);

            return str;
        }

        public static void ShowMessageBox(IWin32Window owner, String title, String message, KMain.ConfirmDialog.DIALOG_ICON icon) {
            // Create a message dialog box and set text, icon, 
            KMain.ConfirmDialog confirm = new KMain.ConfirmDialog();
            confirm.showCancelButton(false);
            confirm.Dialog_icon = icon;
            confirm.setText(title, message);
            // ShowDialog blocks until the dialog closes. A form shown modally is not disposed when
            // it closes, which is why Dispose is called explicitly.
            confirm.ShowDialog(owner);
            confirm.Dispose();
        }
    }
}
