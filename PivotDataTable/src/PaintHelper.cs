using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

namespace PivotDataTable
{
	/// <summary>
	/// Zusätzliche Stylekonstanten und Zeichenhilfen.
	/// </summary>
	internal class PaintHelper
	{
		/// <summary>
		/// One shared instance built once in the static constructor. Any caller that changes it
		/// changes the format for every later caller.
		/// </summary>
		private static StringFormat strFormat;
		private static KeyComparer ascendingComparer;
		private static KeyComparer descendingComparer;

		private PaintHelper()
		{
		}

		/// <summary>
		/// Runs once, before first use. The sort comparers and the text format exist before any
		/// property returns them.
		/// </summary>
		static PaintHelper()
		{
			ascendingComparer=new KeyComparer(true);
			descendingComparer=new KeyComparer(false);
			// Cloned so that changing the alignment leaves the shared GenericDefault unchanged.
			strFormat=(StringFormat)StringFormat.GenericDefault.Clone();
			// Far means right-aligned for left-to-right text. Together with the vertical centre,
			// this is the data-cell layout that CenteredFormat hands out.
			strFormat.Alignment=StringAlignment.Far;
			strFormat.LineAlignment=StringAlignment.Center;
		}

		/// <summary>
		/// Konvertieren von PivotDataTable.BorderStyle in Windows.Forms.Border3DStyle.
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		public static System.Windows.Forms.Border3DStyle ToBorder3DStyle(PivotDataTable.BorderStyle style)
		{
			// BorderStyle.None and any undefined value fall to the default branch and return
			// default(Border3DStyle).
			switch (style)
			{
				case PivotDataTable.BorderStyle.Bump:
					return Border3DStyle.Bump;
				
				case PivotDataTable.BorderStyle.Etched:
					return Border3DStyle.Etched;
				
				case PivotDataTable.BorderStyle.Raised:
					return Border3DStyle.Raised;
				
				case PivotDataTable.BorderStyle.Sunken:
					return Border3DStyle.Sunken;
				
				default:
					return default(Border3DStyle);
			}
		}
		/// <summary>
		/// White
		/// </summary>
		public static Color WhiteShade			{ get { return Color.White; } }
		/// <summary>
		/// Grey
		/// </summary>
		public static Color GrayShade			{ get { return Color.Gray; } }
		/// <summary>
		/// Control Grey
		/// </summary>
		public static Color SilverShade			{ get { return Color.FromArgb(-2830136); } }
		/// <summary>
		/// Darkgrey
		/// </summary>
		public static Color DarkShade			{ get { return Color.FromArgb(-12566464); } }
		
		/// <summary>
		/// Darkgrey
		/// </summary>
		public static Color DarkShadeAlt		{ get { return Color.FromArgb(-12566464); } }
		/// <summary>
		/// Control Grey
		/// </summary>
		public static Color SilverShadeAlt		{ get { return Color.FromArgb(-2830136); } }
		/// <summary>
		/// Grey
		/// </summary>
		public static Color GrayShadeAlt		{ get { return Color.Gray; } }
		/// <summary>
		/// White
		/// </summary>
		public static Color WhiteShadeAlt		{ get { return Color.White; } }
		#region public static void DrawBorder(Graphics g,Rectangle r,Border3DStyle style) Zeichnet ein Kästchen im Null-Look-Stil
		/// <summary>
		/// Zeichnet einen 3D Null-Style Rahmen
		/// </summary>
		/// <param name="g">Graphics-Objekt, von dem die Aktuelle Linienbreite verwendet wird.</param>
		/// <param name="r">Rechteck in der Ausgabe</param>
		/// <param name="style">Erwünscher 3D Stil</param>
		public static void DrawBorder(Graphics g,Rectangle r,Border3DStyle style)
		{
			// Border3DSide.All draws all four outer and inner edges, with the shade colours chosen
			// in DrawBorderSides.
			DrawBorderSides(g,r,style,Border3DSide.All);
		}
		#endregion
		#region public static void DrawPlusButton(Graphics g,Rectangle r) Zeichnet eine Schaltfläche mit Pluszeichen
		/// <summary>
		/// Zeichnet eine Schaltfläche mit Pluszeichen
		/// </summary>
		/// <param name="g">Graphics-Objekt, von dem die Aktuelle Linienbreite verwendet wird.</param>
		/// <param name="r">Rechteck in der Ausgabe</param>
		public static void DrawPlusButton(Graphics g,Rectangle r)
		{
			// The face is drawn first, so the black bars are painted on top of it.
			ControlPaint.DrawButton(g,r,ButtonState.Normal);
			// Keeps a 3-pixel margin so the sign stays clear of the button's 3D edge.
			r.Inflate(-3,-3);
			// Bar thickness is 2*nSize. Example: a 16x16 button shrinks to 10x10, 10/4=2, then
			// 2/2=1, so each bar spans x-1..x+1, 2 pixels thick. For inner sizes under 8, nSize is
			// 0 and the bars have zero thickness.
			int nSize=Math.Min(r.Width,r.Height)/4;

			nSize/=2;

			// Integer centre of the inset rectangle. Odd sums round down.
			int x=(r.Left+r.Right)/2;
			int y=(r.Top+r.Bottom)/2;

			// The vertical bar runs the full inset height. The horizontal bar below runs the full
			// inset width.
			Rectangle r1=Rectangle.FromLTRB(x-nSize,r.Top,x+nSize,r.Bottom);
			
			g.FillRectangle(Brushes.Black,r1);
			
			r1=Rectangle.FromLTRB(r.Left,y-nSize,r.Right,y+nSize);
			
			g.FillRectangle(Brushes.Black,r1);
		}
		#endregion
		#region public static void DrawMinusButton(Graphics g,Rectangle r) Zeichnet eine Schaltfläche mit Minuszeichen
		/// <summary>
		/// Zeichnet eine Schaltfläche mit Minuszeichen
		/// </summary>
		/// <param name="g">Graphics-Objekt, von dem die Aktuelle Linienbreite verwendet wird.</param>
		/// <param name="r">Rechteck in der Ausgabe</param>
		public static void DrawMinusButton(Graphics g,Rectangle r)
		{
			ControlPaint.DrawButton(g,r,ButtonState.Normal);
			// Same margin and thickness rule as DrawPlusButton, so plus and minus buttons of equal
			// size line up.
			r.Inflate(-3,-3);
			int nSize=Math.Min(r.Width,r.Height)/4;

			nSize/=2;

			int y=(r.Top+r.Bottom)/2;

			Rectangle r1=Rectangle.FromLTRB(r.Left,y-nSize,r.Right,y+nSize);

			g.FillRectangle(Brushes.Black,r1);
		}
		#endregion

		#region public static void DrawBorderColor(Graphics g,Rectangle r,Border3DStyle style,Color c) Zeichnet ein Kästchen im Null-Look-Stil
		/// <summary>
		/// Zeichnet einen 3D Null-Style Rahmen
		/// </summary>
		/// <param name="g">Graphics-Objekt, von dem die Aktuelle Linienbreite verwendet wird.</param>
		/// <param name="r">Rechteck in der Ausgabe</param>
		/// <param name="style">Erwünscher 3D Stil</param>
		/// <param name="c">Palettenfarbe</param> 
		public static void DrawBorderColor(Graphics g,Rectangle r,Border3DStyle style,Color c)
		{
			DrawBorderSidesColor(g,r,style,Border3DSide.All,c);
		}
		#endregion
		#region public static void DrawBorderSidesColor(Graphics g,Rectangle r,Border3DStyle style,Border3DSide border,Color c) Zeichnet ein Kästchen im Null-Look-Stil
		/// <summary>
		/// Zeichnet einen 3D Null-Style Rahmen
		/// </summary>
		/// <param name="g">Graphics-Objekt, von dem die Aktuelle Linienbreite verwendet wird.</param>
		/// <param name="r">Rechteck in der Ausgabe</param>
		/// <param name="style">Erwünscher 3D Stil</param>
		/// <param name="border">Zeichnen von Teilrahmen</param>
		/// <param name="c">Palettenfarbe</param> 
		public static void DrawBorderSidesColor(Graphics g,Rectangle r,Border3DStyle style,Border3DSide border,Color c)
		{
			// Fixed at one pixel. Every offset below is expressed in nPenWidth, so the inner edge
			// always sits one pen width inside the outer edge.
			int nPenWidth=1;

			// All four shades come from a lightened c, so even a dark palette colour gives a
			// visible highlight.
			Color hellFarbe=ControlPaint.Light(c);
			Color hell2Farbe=ControlPaint.LightLight(hellFarbe);
			Color dunkelFarbe=ControlPaint.Dark(hellFarbe);
			Color dunkel2Farbe=ControlPaint.DarkDark(hellFarbe);

			// The defaults equal the Bump values. Styles not handled below draw like Bump.
			Color dr1=hellFarbe;
			Color dr2=dunkel2Farbe;
			Color dr3=dunkel2Farbe;
			Color dr4=hellFarbe;

			if (style==Border3DStyle.Bump)
			{
				dr1=hellFarbe;
				dr2=dunkel2Farbe;
				dr3=dunkel2Farbe;
				dr4=hellFarbe;
			}
			else if (style==Border3DStyle.Etched)
			{
				dr1=dunkelFarbe;
				dr2=hell2Farbe;
				dr3=hell2Farbe;
				dr4=dunkelFarbe;
			}
			else if (style==Border3DStyle.Raised)
			{
				dr1=hellFarbe;
				dr2=dunkel2Farbe;
				dr3=hell2Farbe;
				dr4=dunkelFarbe;
			}
			else if (style==Border3DStyle.Sunken)
			{
				dr1=dunkelFarbe;
				dr2=hell2Farbe;
				dr3=dunkel2Farbe;
				dr4=hellFarbe;
			}

			using(Pen p=new Pen(dr1,nPenWidth))
			using(Pen p2=new Pen(dr2,nPenWidth))
			using(Pen p3=new Pen(dr3,nPenWidth))
			using(Pen p4=new Pen(dr4,nPenWidth))
			{
				// Width and height shrink by one because DrawLine includes both end pixels.
				// rb.Right is then the last column still inside r.
				Rectangle rb=new Rectangle(r.Left,r.Top,r.Width-nPenWidth,r.Height-nPenWidth);

				// Outer edge: top and left use dr1, right and bottom use dr2.
				if((border&Border3DSide.Top)==Border3DSide.Top)
					g.DrawLine(p, rb.Left,rb.Top,rb.Right, rb.Top);
				if((border&Border3DSide.Left)==Border3DSide.Left)
					g.DrawLine(p, rb.Left,rb.Top,rb.Left, rb.Bottom);
				if((border&Border3DSide.Right)==Border3DSide.Right)
					g.DrawLine(p2,rb.Right,rb.Bottom,rb.Right,rb.Top);
				if((border&Border3DSide.Bottom)==Border3DSide.Bottom)
					g.DrawLine(p2, rb.Right,rb.Bottom,rb.Left, rb.Bottom);

				// Moves one pen width inward for the second, inner edge.
				rb.Inflate(-nPenWidth,-nPenWidth);

				int left,right,top,bottom;

				// Where a neighbouring side is not drawn, the inner line is extended by one pen
				// width so it reaches the outer edge without a gap.
				if((border&Border3DSide.Top)==Border3DSide.Top)
				{
					if((border&Border3DSide.Left)==Border3DSide.Left)
						left=rb.Left;
					else
						left=rb.Left-nPenWidth;
					if((border&Border3DSide.Right)==Border3DSide.Right)
						right=rb.Right;
					else
						right=rb.Right+nPenWidth;

					// Inner edge: top and left use dr3, right and bottom use dr4.
					g.DrawLine(p3, left,rb.Top,right, rb.Top);
				}

				if((border&Border3DSide.Left)==Border3DSide.Left)
				{
					if((border&Border3DSide.Top)==Border3DSide.Top)
						top=rb.Top;
					else
						top=rb.Top-nPenWidth;
					if((border&Border3DSide.Bottom)==Border3DSide.Bottom)
						bottom=rb.Bottom;
					else
						bottom=rb.Bottom+nPenWidth;

					g.DrawLine(p3, rb.Left,top,rb.Left, bottom);
				}
				if((border&Border3DSide.Right)==Border3DSide.Right)
				{
					if((border&Border3DSide.Top)==Border3DSide.Top)
						top=rb.Top;
					else
						top=rb.Top-nPenWidth;
					if((border&Border3DSide.Bottom)==Border3DSide.Bottom)
						bottom=rb.Bottom;
					else
						bottom=rb.Bottom+nPenWidth;

					g.DrawLine(p4, rb.Right,top,rb.Right, bottom);
				}
				if((border&Border3DSide.Bottom)==Border3DSide.Bottom)
				{
					if((border&Border3DSide.Left)==Border3DSide.Left)
						left=rb.Left;
					else
						left=rb.Left-nPenWidth;
					if((border&Border3DSide.Right)==Border3DSide.Right)
						right=rb.Right;
					else
						right=rb.Right+nPenWidth;

					g.DrawLine(p4, left,rb.Bottom,right, rb.Bottom);
				}
			}
		}
		#endregion

		#region public static void DrawBorderSides(Graphics g,Rectangle r,Border3DStyle style,Border3DSide border) Zeichnet ein Kästchen im Null-Look-Stil
		/// <summary>
		/// Zeichnet einen 3D Null-Style Rahmen
		/// </summary>
		/// <param name="g">Graphics-Objekt, von dem die Aktuelle Linienbreite verwendet wird.</param>
		/// <param name="r">Rechteck in der Ausgabe</param>
		/// <param name="style">Erwünscher 3D Stil</param>
		/// <param name="border">Zeichnen von Teilrahmen</param>
		public static void DrawBorderSides(Graphics g,Rectangle r,Border3DStyle style,Border3DSide border)
		{
			// The defaults equal the Bump values, so styles not handled below draw like Bump.
			Color dr1=SilverShade;
			Color dr2=DarkShade;
			Color dr3=DarkShadeAlt;
			Color dr4=SilverShadeAlt;

			if (style==Border3DStyle.Bump)
			{
				dr1=SilverShade;
				dr2=DarkShade;
				dr3=DarkShadeAlt;
				dr4=SilverShadeAlt;
			}
			else if (style==Border3DStyle.Etched)
			{
				// WhiteShade/WhiteShadeAlt, GrayShade/GrayShadeAlt and the other pairs return
				// identical colours. Which member of a pair is used makes no visible difference.
				dr1=GrayShadeAlt;
				dr2=WhiteShadeAlt;
				dr3=WhiteShade;
				dr4=GrayShade;
			}
			else if (style==Border3DStyle.Raised)
			{
				dr1=SilverShade;
				dr2=DarkShade;
				dr3=WhiteShade;
				dr4=GrayShade;
			}
			else if (style==Border3DStyle.Sunken)
			{
				dr1=GrayShadeAlt;
				dr2=WhiteShadeAlt;
				dr3=DarkShadeAlt;
				dr4=SilverShadeAlt;
			}

			using(Pen p=new Pen(dr1))
			using(Pen p2=new Pen(dr2))
			using(Pen p3=new Pen(dr3))
			using(Pen p4=new Pen(dr4))
			{
				// Shrunk by one so the right and bottom lines land on the last pixel inside r
				// rather than just outside it.
				Rectangle rb=new Rectangle(r.Left,r.Top,r.Width-1,r.Height-1);

				if((border&Border3DSide.Top)==Border3DSide.Top)
					g.DrawLine(p, rb.Left,rb.Top,rb.Right, rb.Top);
				if((border&Border3DSide.Left)==Border3DSide.Left)
					g.DrawLine(p, rb.Left,rb.Top,rb.Left, rb.Bottom);
				if((border&Border3DSide.Right)==Border3DSide.Right)
					g.DrawLine(p2, rb.Right,rb.Bottom,rb.Right,rb.Top);
				if((border&Border3DSide.Bottom)==Border3DSide.Bottom)
					g.DrawLine(p2, rb.Right,rb.Bottom,rb.Left, rb.Bottom);

				// Second ring, one pixel inward.
				rb.Inflate(-1,-1);

				int left,right,top,bottom;

				// A missing neighbour side lets the inner line run one pixel further, closing the
				// corner the outer line would otherwise cover.
				if((border&Border3DSide.Top)==Border3DSide.Top)
				{
					if((border&Border3DSide.Left)==Border3DSide.Left)
						left=rb.Left;
					else
						left=rb.Left-1;
					if((border&Border3DSide.Right)==Border3DSide.Right)
						right=rb.Right;
					else
						right=rb.Right+1;

					g.DrawLine(p3, left,rb.Top,right, rb.Top);
				}

				if((border&Border3DSide.Left)==Border3DSide.Left)
				{
					if((border&Border3DSide.Top)==Border3DSide.Top)
						top=rb.Top;
					else
						top=rb.Top-1;
					if((border&Border3DSide.Bottom)==Border3DSide.Bottom)
						bottom=rb.Bottom;
					else
						bottom=rb.Bottom+1;

					g.DrawLine(p3, rb.Left,top,rb.Left, bottom);
				}
				if((border&Border3DSide.Right)==Border3DSide.Right)
				{
					if((border&Border3DSide.Top)==Border3DSide.Top)
						top=rb.Top;
					else
						top=rb.Top-1;
					if((border&Border3DSide.Bottom)==Border3DSide.Bottom)
						bottom=rb.Bottom;
					else
						bottom=rb.Bottom+1;

					g.DrawLine(p4, rb.Right,top,rb.Right, bottom);
				}
				if((border&Border3DSide.Bottom)==Border3DSide.Bottom)
				{
					if((border&Border3DSide.Left)==Border3DSide.Left)
						left=rb.Left;
					else
						left=rb.Left-1;
					if((border&Border3DSide.Right)==Border3DSide.Right)
						right=rb.Right;
					else
						right=rb.Right+1;

					g.DrawLine(p4, left,rb.Bottom,right, rb.Bottom);
				}
			}
		}
		#endregion
		#region public static void DrawSideLines(Graphics D,Rectangle r,Color color,Border3DSide border) Erzeugt Rand für die Darstellung von Rahmenteilen (für die übrigen Vernachlässigbar)
		/// <summary>
		/// Erzeugt Rand für die Darstellung von Rahmenteilen (für die übrigen Vernachlässigbar)
		/// </summary>
		/// <param name="D">Graphics-Objekt.</param>
		/// <param name="r">Rechteck</param>
		/// <param name="color">Linienfarbe</param>
		/// <param name="border">Border3DSide-Balken</param>
		public static void DrawSideLines(Graphics D,Rectangle r,Color color,Border3DSide border) 
		{
			// Right and bottom move in by one because DrawLine includes the end pixel. The lines
			// stay inside r.
			r=Rectangle.FromLTRB(r.Left,r.Top,r.Right-1,r.Bottom-1);
			using (Pen p=new Pen(color))
			{
				if((border&Border3DSide.Left)==Border3DSide.Left)
					D.DrawLine(p, r.Left,r.Top,r.Left, r.Bottom);
				if((border&Border3DSide.Right)==Border3DSide.Right)
					D.DrawLine(p, r.Right,r.Top,r.Right, r.Bottom);
				if((border&Border3DSide.Top)==Border3DSide.Top)
					D.DrawLine(p, r.Left,r.Top,r.Right, r.Top);
				if((border&Border3DSide.Bottom)==Border3DSide.Bottom)
					D.DrawLine(p, r.Left,r.Bottom,r.Right, r.Bottom);
			}
		}
		#endregion
		
		/// <summary>
		/// Rechtsbündiges, vertikal zentriertes Format für die Datenausgabe
		/// </summary>
		public static StringFormat CenteredFormat	
		{
			// Always the same object. Callers should not modify it; see the static field.
			get {return strFormat;}
		}
		#region public static void DrawDropMarker(Graphics D,int xPos,int y,int height) Zeichnet die Einfügemarke
		/// <summary>
		/// Zeichnet die Einfügemarke
		/// </summary>
		/// <param name="D">Graphics-Objekt.</param>
		/// <param name="xPos">x-Koordinate</param>
		/// <param name="y">y-Koordinate</param>
		/// <param name="height">Höhe</param>
		public static void DrawDropMarker(Graphics D,int xPos,int y,int height) 
		{
			// The stem is 3 pixels wide, centred on xPos (xPos-1..xPos+1), and height tall.
			D.FillRectangle(PivotImages.RedHalftoneBrush,xPos - 1,y, 3,height);
			// The caps are 10 wide (xPos-5..xPos+4) and 3 high, centred on the top and bottom ends
			// of the stem.
			D.FillRectangle(PivotImages.RedHalftoneBrush,xPos - 5,y - 1, 10,3);
			D.FillRectangle(PivotImages.RedHalftoneBrush,xPos - 5,y + height - 1, 10,3);
		}
		#endregion

		#region public static void DrawFocusFrame(Graphics D,Rectangle r) Zeichnet einen Rahmen um das Rechteck
		/// <summary>
		/// Zeichnet einen Rahmen um das Rechteck
		/// </summary>
		/// <param name="D"></param>
		/// <param name="r"></param>
		public static void DrawFocusFrame(Graphics D,Rectangle r)
		{
			// The frame ring reaches one pixel outside r and one pixel inside, about 2 pixels
			// thick.
			Rectangle borderRect=r;
			borderRect.Inflate(1,1);

			Rectangle contentRect=r;
			contentRect.Inflate(-1,-1);

			// The clip is saved because the next two calls narrow it. It is restored after the
			// fill.
			Region oldClip=D.Clip;

			// Intersect then exclude leaves only the ring between borderRect and contentRect, so
			// one fill paints just the frame.
			D.IntersectClip(borderRect);
			D.ExcludeClip(contentRect);

			D.FillRectangle(PivotImages.RedHalftoneBrush,borderRect);

			D.Clip=oldClip;
			oldClip.Dispose();
		}
		#endregion

		#region public static bool IsNumericType(Type type) Prüft, ob es sich bei den Daten tatsächlich um summierbare oder zählbare Daten handelt
		/// <summary>
		/// Prüft, ob es sich bei den Daten tatsächlich um summierbare oder zählbare Daten handelt
		/// </summary>
		/// <param name="type">den zu prüfenden Typen</param>
		/// <returns>true bei summierbarem oder zählbarem Typ, false bei nicht summierbarem Typ.</returns>
		public static bool IsNumericType(Type type)
		{
			// Only the eleven built-in numeric types count. char, bool, enums and Nullable<T>
			// versions such as int? return false.
			if(type==typeof(sbyte) ||
				type==typeof(byte) ||
				type==typeof(short) ||
				type==typeof(ushort) ||
				type==typeof(int) ||
				type==typeof(uint) ||
				type==typeof(long) ||
				type==typeof(ulong) ||
				type==typeof(float) ||
				type==typeof(double) ||
				type==typeof(decimal))
				return true;
			return false;
		}
		#endregion

		/// <summary>
		/// Vergleicher für aufsteigende Sortierung
		/// </summary>
		public static KeyComparer AscendingComparer 
		{
			get {return ascendingComparer;}
		}
		/// <summary>
		/// Vergleicher für absteigende Sortierung
		/// </summary>
		public static KeyComparer DescendingComparer 
		{
			// Shared instance, like AscendingComparer. The false passed in the static constructor
			// marks descending.
			get {return descendingComparer;}
		}
		/// <summary>
		/// Anzeigen einer Information per MessageBox
		/// </summary>
		/// <param name="owner">Kontrollelement bzw. Fenster für die Ausgabe</param>
		/// <param name="message">Meldung</param>
		public static void ShowInformation(IWin32Window owner, string message) 
		{
			// The caption comes from ResourceText under the key "Information".
			MessageBox.Show(owner, message, 
				ResourceText.GetString("Information"),
				MessageBoxButtons.OK,
				MessageBoxIcon.Asterisk);
		}
		/// <summary>
		/// Fehlerausgabe per MessageBox
		/// </summary>
		/// <param name="owner">Kontrollelement bzw. Fenster für Fehlerausgabe</param>
		/// <param name="message">Fehler</param>
		public static void ShowError(IWin32Window owner, string message) 
		{
			// The caption comes from ResourceText under the key "Error".
			MessageBox.Show(owner, message, 
				ResourceText.GetString("Error"),
				MessageBoxButtons.OK,
				MessageBoxIcon.Stop);
		}
		/// <summary>
		/// Prüft, ob das Rechteck keine Fläche hat
		/// </summary>
		/// <param name="rt">ein rechteck</param>
		/// <returns>bool</returns>
		public static bool IsEmptySize(Rectangle rt)
		{
			// Zero or negative sizes both count as empty. The position is ignored.
			return rt.Height<=0 || rt.Width<=0;
		}
		/// <summary>
		/// The box of the system drag size centred on a press point; a drag starts once the
		/// pointer leaves it.
		/// </summary>
		public static Rectangle GetDragBox(int x, int y)
		{
			Size dragSize=SystemInformation.DragSize;
			return new Rectangle(new Point(x-dragSize.Width/2, y-dragSize.Height/2), dragSize);
		}
		/// <summary>
		/// Position eines Enum-Werts unter allen Werten seines Typs
		/// </summary>
		/// <param name="item">enum</param>
		/// <returns>Ganze Zahl</returns>
		public static int GetEnumIndex(Enum item)
		{
			// GetValues returns values sorted by their numeric value, not by declaration order.
			// For BorderStyle, Bump (9) has index 3 after None, Raised and Etched. A value not
			// defined in the enum gives -1.
			Array allValues=Enum.GetValues(item.GetType());
			return Array.IndexOf(allValues,item);
		}
	}
}
