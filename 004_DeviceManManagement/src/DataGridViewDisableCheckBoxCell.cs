/*
 * Paints DataGridView checkbox cells as centred radio-button glyphs, greyed when the cell's
 * Enabled flag is false. The column only installs the custom cell as its template. Each cell
 * starts with Enabled true from its constructor, and Clone carries the flag over to copies.
 * SelectedStatus gives a value that paints as filled; its other members paint as empty.
 */
using System.Windows.Forms;
using System.Drawing;
namespace DeviceMan.Management
{
    public enum SelectedStatus
    {
        /// <summary>
        /// 选中
        /// </summary>
        Selected,
        /// <summary>
        /// 未选中
        /// </summary>
        NoSelected,
        /// <summary>
        /// 中间状态
        /// </summary>
        Indeterminate
    }
    #region 全选单选框

    /// <summary>
    /// 全选单选框点击状态
    /// </summary>
    public class DataGridViewDisableCheckBoxCell : DataGridViewCheckBoxCell
    {
        /// <summary>
        /// Per-cell switch that chooses between the normal and the disabled glyph. It only changes
        /// how the cell is drawn.
        /// </summary>
        private bool _Enabled;

        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }

        public override object Clone()
        {
            DataGridViewDisableCheckBoxCell cell =
                (DataGridViewDisableCheckBoxCell)base.Clone();
            // The Enabled flag is copied by hand, so a cloned cell keeps the source cell's
            // setting.
            cell.Enabled = this.Enabled;
            return cell;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public DataGridViewDisableCheckBoxCell()
        {
            // New cells start enabled, so they draw the normal glyph until a caller sets Enabled
            // to false.
            this.Enabled = true;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Background and border are drawn only when the grid asks for those paint parts. The
            // glyph that follows is drawn in every case.
            if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                SolidBrush cellBackground = new SolidBrush(cellStyle.BackColor);
                graphics.FillRectangle(cellBackground, cellBounds);
                cellBackground.Dispose();
            }
            if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
            {
                this.PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            }

            // A cell counts as filled when its value is SelectedStatus.Selected or true (the value
            // a click leaves); anything else draws an empty circle. A cell with Enabled false
            // draws the greyed glyph.
            bool selected = SelectedStatus.Selected.Equals(value) || true.Equals(value);
            // Enabled and selected together pick one of four glyph states, for example disabled
            // and selected gives CheckedDisabled.
            System.Windows.Forms.VisualStyles.RadioButtonState state = this.Enabled ?
                (selected ? System.Windows.Forms.VisualStyles.RadioButtonState.CheckedNormal : System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedNormal) :
                (selected ? System.Windows.Forms.VisualStyles.RadioButtonState.CheckedDisabled : System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedDisabled);

            Size size = System.Windows.Forms.RadioButtonRenderer.GetGlyphSize(graphics, state);
            Point p = new Point(cellBounds.X,
                cellBounds.Y);

            // Integer halving centres the glyph. For example, a 100-pixel-wide cell with a
            // 13-pixel glyph gives (100 - 13) / 2 = 43 pixels from the left edge.
            p.X += (cellBounds.Width - size.Width) / 2;
            p.Y += (cellBounds.Height - size.Height) / 2;

            RadioButtonRenderer.DrawRadioButton(graphics, p, state);
        }
    }

    //<summary>
    //所有该列的单元格，今后其地点点击效果将完全转暖到单元格中，列仅仅用于初始化单元格及用于Clone（）动作
    //</summary>
    public class DataGridViewDisableCheckBoxColumn : DataGridViewCheckBoxColumn
    {
        public DataGridViewDisableCheckBoxColumn()
        {
            // The column itself adds no behaviour; the grid builds every new cell in this column
            // from this template.
            this.CellTemplate = new DataGridViewDisableCheckBoxCell();
        }
    }
    #endregion
}
