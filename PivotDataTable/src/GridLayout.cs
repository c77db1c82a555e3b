/*
 * Derives the pivot grid's rectangles from the CubeView's display rectangle, field sizes and row
 * height. The page band sits on top, with column field headers below it, and row field headers and
 * row titles on the left. The data area and both scroll bars fill the rest. ComputeLayout fills
 * the rule lists and area properties, and writes Bounds into the scroll bars and into the fields
 * and measures of each axis that has levels. It must therefore run before those values are read
 * and again after any input changes.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

namespace PivotDataTable {
    internal class GridLayout {
        private CubeView m_Cube;

        /// <summary>
        /// Separator rectangles from the last ComputeLayout: three horizontal and two vertical,
        /// each two pixels thick. The exception is the first horizontal one, which has zero height
        /// when page fields are hidden.
        /// </summary>
        private ArrayList m_Lines_H = new ArrayList();
        private ArrayList m_Lines_V = new ArrayList();

        private Rectangle m_PageArea;
        private Rectangle m_RowFieldArea;
        private Rectangle m_BottomLeftArea;
        private Rectangle m_ColumnFieldArea;
        private Rectangle m_BottomRightArea;

        public GridLayout(CubeView cube) {
            m_Cube = cube;
        }

        public void ComputeLayout() {
            // Cleared first so repeated layouts don't stack old rules on new ones.
            m_Lines_V.Clear();
            m_Lines_H.Clear();

            Rectangle mainRect = Cube.DisplayRectangle;

            int pageFieldsHeight;
            // Hidden page fields take no height, so everything below moves up to the display top.
            if (Cube.PageFields.Visible)
                pageFieldsHeight = Cube.RowHeight;
            else
                pageFieldsHeight = 0;

            // With column fields present, one row is added for the field headers above the column
            // item rows; e.g. ColumnLevels = 2 and RowHeight = 20 gives (1 + 2) * 20 = 60.
            int columnFieldsHeight; {
                if (Cube.LayoutMetrics.ColumnLevels > 0)
                    columnFieldsHeight = (1 + Cube.LayoutMetrics.ColumnLevels) * Cube.RowHeight;
                else
                    columnFieldsHeight = Cube.RowHeight;
            }

            // With row levels, the width is the sum of each row field's Width, plus the measure
            // column when several measures sit on rows. For example, fields of 80 and 60 with
            // CurrentWidth 50 give 190. Without row levels, it falls back to the measure width, or
            // to one RowHeight if there are no measures.
            int rowFieldsWidth = 0; {
                if (Cube.LayoutMetrics.RowLevels > 0) {
                    for (int i = 0; i < Cube.RowFields.Count; i++) {
                        rowFieldsWidth += Cube.RowFields[i].Width;
                    }

                    if (Cube.Measures.Count > 1 && 
                        Cube.Measures.Orientation == FieldOrientation.Row) {

                        rowFieldsWidth += Cube.Measures.CurrentWidth;
                    }
                }
                else if (Cube.Measures.Count == 0)
                    rowFieldsWidth = Cube.RowHeight;
                else
                    rowFieldsWidth = Cube.Measures.CurrentWidth;
            }


            //页字段和列字段的分隔线

            Rectangle rc1;
            // rc1 is the top boundary for every band below it, so its zero height when hidden puts
            // rc2, rc4 and rc5 directly at the display top.
            if (Cube.PageFields.Visible)
                rc1 = new Rectangle(mainRect.Left, mainRect.Top + pageFieldsHeight, mainRect.Width, 2);
            else
                rc1 = new Rectangle(mainRect.Left, mainRect.Top, mainRect.Width, 0);
            HorizontalRules.Add(rc1);

            //列字段和数据区的分割线
            Rectangle rc2 = new Rectangle(rc1.Left, rc1.Bottom + columnFieldsHeight, rc1.Width, 2);
            HorizontalRules.Add(rc2);

            //数据区和水平滚动条的分隔线
            Rectangle rc3 = new Rectangle(rc1.Left, mainRect.Bottom - Cube.HScrollBar.Height - 2, rc1.Width, 2);
            HorizontalRules.Add(rc3);

            //行字段和数据区的分隔线
            Rectangle rc4 = Rectangle.FromLTRB(mainRect.Left + rowFieldsWidth,
                                                           rc1.Bottom,
                                                           mainRect.Left + rowFieldsWidth + 2,
                                                           mainRect.Bottom);
            // rc4 stands at x = Left + rowFieldsWidth, running from rc1's bottom to the display
            // bottom. It separates the row headers from the column headers and data.
            VerticalRules.Add(rc4);
            

            //数据区和垂直滚动条的分隔线
            Rectangle rc5 = new Rectangle(mainRect.Right - Cube.VScrollBar.Width - 2,
                                                    rc4.Top,
                                                    rc4.Width,
                                                    rc4.Height);
            // rc5 copies rc4's top, width and height, shifted to sit just left of the vertical
            // scroll bar.
            VerticalRules.Add(rc5);

            //垂直滚动条
            Rectangle rc6 = Rectangle.FromLTRB(rc5.Right,
                                                          rc2.Bottom,
                                                          mainRect.Right,
                                                          rc3.Top);
            // The vertical scroll bar spans only the data rows: from rc2's bottom to rc3's top,
            // right of rc5.
            Cube.VScrollBar.Bounds = rc6;

            //水平滚动条
            Rectangle rc7 = Rectangle.FromLTRB(rc4.Right,
                                                          rc3.Bottom,
                                                          rc5.Left,
                                                          mainRect.Bottom);
            // The horizontal scroll bar spans only the data columns, between rc4 and rc5 and below
            // rc3.
            Cube.HScrollBar.Bounds = rc7;

            //页字段部分
            PageArea = new Rectangle(mainRect.Left, mainRect.Top, mainRect.Width, pageFieldsHeight);
            // Page fields are packed left to right at their MinWidth. A lone measure is placed
            // after them in the same band, but only when page fields exist.
            if (Cube.LayoutMetrics.PageLevels > 0) {
                int left = PageArea.Left;
                int top = PageArea.Top;
                foreach (CubeField field in Cube.PageFields) {
                    field.Bounds = new Rectangle(left, top, field.MinWidth, pageFieldsHeight);
                    left += field.MinWidth;
                }
                if (Cube.Measures.Count == 1) {
                    Cube.Measures.Bounds = new Rectangle(left, top, Cube.Measures[0].TotalWidth, pageFieldsHeight);
                }
            }

            //列字段
            ColumnFieldArea = Rectangle.FromLTRB(rc4.Right,
                rc1.Bottom,
                rc5.Left,
                rc2.Top);
            // Column field headers fill the first row of the column band, each at MinWidth. The
            // measure header follows at DefaultWidth when several measures are laid on columns.
            if (Cube.LayoutMetrics.ColumnLevels > 0) {
                int left = ColumnFieldArea.Left;
                int top = ColumnFieldArea.Top;
                foreach (CubeField field in this.m_Cube.ColumnFields) {
                    field.Bounds = new Rectangle(left, top, field.MinWidth, this.m_Cube.RowHeight);
                    left += field.MinWidth;
                }

                if (Cube.Measures.Count > 1 && Cube.Measures.Orientation == FieldOrientation.Column) {
                    Cube.Measures.Bounds = new Rectangle(left, top, Cube.Measures.DefaultWidth, Cube.RowHeight);
                }
            }

            //行字段
            RowFieldArea = Rectangle.FromLTRB(mainRect.Left,
                rc2.Top - Cube.RowHeight,
                rc4.Left,
                rc2.Top);
            // RowFieldArea is the last RowHeight of the column band, left of rc4. The fields here
            // use Width, the same values summed into rowFieldsWidth, so the headers end at rc4.
            if (Cube.LayoutMetrics.RowLevels > 0) {
                int left = RowFieldArea.Left;
                int top = RowFieldArea.Top;
                foreach (CubeField field in Cube.RowFields) {
                    field.Bounds = new Rectangle(left, top, field.Width, Cube.RowHeight);
                    left += field.Width;
                }
                if (Cube.Measures.Count > 1 && Cube.Measures.Orientation == FieldOrientation.Row) {
                    Cube.Measures.Bounds = new Rectangle(left, top, Cube.Measures.CurrentWidth, this.Cube.RowHeight);
                }
            }

            //行标题区
            BottomLeftArea = Rectangle.FromLTRB(mainRect.Left,
                rc2.Bottom,
                rc4.Left,
                rc3.Top);

            //数据区
            BottomRightArea = Rectangle.FromLTRB(rc4.Right,
                rc2.Bottom,
                rc5.Left,
                rc3.Top);

        }

        public CubeView Cube {
            get {
                return m_Cube;
            }
        }

        public ArrayList HorizontalRules {
            get {
                return m_Lines_H;
            }
        }

        public ArrayList VerticalRules {
            get {
                return m_Lines_V;
            }
        }

        public Rectangle PageArea {  //页字段
            get {
                return m_PageArea;
            }
            set {
                m_PageArea = value;
            }
        }

        public Rectangle RowFieldArea {  //行字段
            get {
                return m_RowFieldArea;
            }
            set {
                m_RowFieldArea = value;
            }
        }

        /// <summary>
        /// Bounded by rc2 above, rc3 below and rc4 on the right, so its rows line up with the data
        /// area.
        /// </summary>
        public Rectangle BottomLeftArea {  //行标题区
            get {
                return m_BottomLeftArea;
            }
            set {
                m_BottomLeftArea = value;
            }
        }

        public Rectangle ColumnFieldArea {  //列字段
            get {
                return m_ColumnFieldArea;
            }
            set {
                m_ColumnFieldArea = value;
            }
        }

        /// <summary>
        /// Bounded by rc2, rc4, rc5 and rc3; the two scroll bars sit just outside it.
        /// </summary>
        public Rectangle BottomRightArea { //数据区
            get {
                return m_BottomRightArea;
            }
            set {
                m_BottomRightArea = value;
            }
        }
    }
}
