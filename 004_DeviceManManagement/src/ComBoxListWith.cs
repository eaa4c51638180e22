/*
 * Widens a combo box's drop-down list so that its widest item fits. It accepts a plain ComboBox or
 * the ComboBox inside a ToolStripComboBox. Any other object returns with nothing changed, and any
 * exception is swallowed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
namespace DeviceMan.Management
{
    public class ComBoxListWith
    {

        public void AdjustComboBoxDropDownListWidth(object comboBox)
        {
            Graphics g = null;
            Font font = null;

            try
            {
                ComboBox cmb = null;

                if (comboBox is ComboBox)
                    cmb = (ComboBox)comboBox;
                else if (comboBox is ToolStripComboBox)
                    cmb = ((ToolStripComboBox)comboBox).ComboBox;
                else
                    return;

                // Starting from the control's own width keeps the list from ever becoming narrower
                // than the box.
                int width = cmb.Width;
                g = cmb.CreateGraphics();
                font = cmb.Font;

                // Room for a scroll bar is added only when the list will scroll. For example, 12
                // items with MaxDropDownItems 8 adds the scroll bar width to every measured item.
                int vertScrollBarWidth = (cmb.Items.Count > cmb.MaxDropDownItems) ? SystemInformation.VerticalScrollBarWidth : 0;

                int newWidth;
                for (int i = 0; i < cmb.Items.Count; i++)
                {
                    newWidth = (int)g.MeasureString(cmb.GetItemText(cmb.Items[i]).Trim(), font).Width
                        + vertScrollBarWidth;
                    if (width < newWidth)
                        width = newWidth;
                }

                cmb.DropDownWidth = width;
            }
            catch { }
            finally
            {
                // Only the Graphics is disposed, because the Font belongs to the control.
                if (g != null)
                    g.Dispose();
            }
        }
    }

}
