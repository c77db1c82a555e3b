/*
 * Loads a drag cursor, two marker bitmaps and two halftone bitmaps from resources embedded in the
 * executing assembly, and wraps each halftone bitmap in a texture brush. It does this once, in the
 * static constructor, and every property returns the same shared instance from then on. Because
 * the objects are shared, a caller that disposes one breaks every other user of it.
 */
namespace PivotDataTable
{
	using System.Reflection;
	using System.Windows.Forms;
	using System.Drawing;
	
	
	internal sealed class PivotImages
	{
		private PivotImages()
		{
		}

		private static Cursor _cursor;
		private static Bitmap insertionPoint;
		private static Bitmap insertMeasure;
		private static Bitmap halftone;
		private static Brush halftoneBrush;
		private static Bitmap redHalftone;
		private static Brush redHalftoneBrush;

		/// <summary>
		/// Each brush is built from the bitmap loaded just before it, so each bitmap must be loaded
		/// before its TextureBrush is created. A resource that cannot be loaded makes the first use
		/// of any property fail.
		/// </summary>
		static PivotImages()
		{
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			_cursor = new Cursor(executingAssembly.GetManifestResourceStream("PivotDataTable.Resources.MoveField.cur"));
			insertionPoint = new Bitmap(executingAssembly.GetManifestResourceStream("PivotDataTable.Resources.InsertionPoint.bmp"));
			insertMeasure = new Bitmap(executingAssembly.GetManifestResourceStream("PivotDataTable.Resources.InsertMeasure.bmp"));
			halftone = new Bitmap(executingAssembly.GetManifestResourceStream("PivotDataTable.Resources.HalftoneBrush.bmp"));
			halftoneBrush = new TextureBrush(halftone);
			redHalftone = new Bitmap(executingAssembly.GetManifestResourceStream("PivotDataTable.Resources.RedHalftoneBrush.bmp"));
			redHalftoneBrush = new TextureBrush(redHalftone);
		}

		public static Cursor MoveFieldCursor
		{
			get
			{
				return _cursor;
			}
		}

		public static Bitmap InsertionPointBitmap
		{
			get
			{
				return insertionPoint;
			}
		}

		public static Bitmap InsertMeasureBitmap
		{
			get
			{
				return insertMeasure;
			}
		}

		public static Bitmap HalftoneBitmap
		{
			get
			{
				return halftone;
			}
		}

		public static Brush HalftoneBrush
		{
			get
			{
				return halftoneBrush;
			}
		}

		public static Bitmap RedHalftoneBitmap
		{
			get
			{
				return redHalftone;
			}
		}

		public static Brush RedHalftoneBrush
		{
			get
			{
				return redHalftoneBrush;
			}
		}

	}
}
