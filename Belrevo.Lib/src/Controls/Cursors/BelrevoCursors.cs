/*
 * Loads a fixed set of custom tool cursors once, as static fields built from .cur resources that
 * are looked up by this class's type. A single static call disposes all of them together. The
 * private instance exists only to supply GetType() while the static fields are being initialized.
 */
using System.Windows.Forms;

namespace Belrevo.Lib.Controls.Cursors
{
    public class BelrevoCursors
    {
        /// <summary>
        /// This field must stay above the cursor fields. Static initializers run in declaration
        /// order, so if it were placed lower it would still be null when the cursor fields call
        /// GetType().
        /// </summary>
        private static BelrevoCursors singleton = new BelrevoCursors();

        // dropper
        public static Cursor DropperCursor = new Cursor(singleton.GetType(), "DropperCursor.cur");

        // move tool
        public static Cursor MoveCursor = new Cursor(singleton.GetType(), "MoveCursor.cur");

        // select 
        public static Cursor SelectCursor = new Cursor(singleton.GetType(), "SelectCursor.cur");

        // pen cursor
        public static Cursor PenCursor = new Cursor(singleton.GetType(), "PenCursor.cur");

        // Eraser
        public static Cursor EraserCursor = new Cursor(singleton.GetType(), "EraserCursor.cur");

        // Fill
        public static Cursor FillCursor = new Cursor(singleton.GetType(), "FillCursor.cur");

        // Poly Lines
        public static Cursor ShapeCursor = new Cursor(singleton.GetType(), "ShapeCursor.cur");

        // Text 
        public static Cursor TextCursor = new Cursor(singleton.GetType(), "TextCursor.cur");

        // zoom
        public static Cursor ZoomInCursor = new Cursor(singleton.GetType(), "ZoomIn.cur");

        // zoom out
        public static Cursor ZoomOutCursor = new Cursor(singleton.GetType(), "ZoomOut.cur");

        // crop
        public static Cursor CropCursor = new Cursor(singleton.GetType(), "CropCursor.cur");

        /// <summary>
        /// The private constructor means the instance made above is the only one.
        /// </summary>
        private BelrevoCursors()
        {
        }

        /// <summary>
        /// Destroys the custom cursors (use during app shutdown)
        /// </summary>
        public static void Dispose()
        {
            // The fields are not cleared or rebuilt, so any use of a cursor after this call
            // reaches a disposed object.
            DropperCursor.Dispose();
            MoveCursor.Dispose();
            SelectCursor.Dispose();
            PenCursor.Dispose();
            EraserCursor.Dispose();
            FillCursor.Dispose();
            ShapeCursor.Dispose();
            TextCursor.Dispose();
            ZoomInCursor.Dispose();            
            ZoomOutCursor.Dispose();
            CropCursor.Dispose();
        }
    }
}
