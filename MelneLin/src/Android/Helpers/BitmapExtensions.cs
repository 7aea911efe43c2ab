using Android.Content;
using Android.Gms.Maps.Model;
using Android.Graphics;

namespace MelneLin.Android.Helpers
{
    public static class BitmapExtensions
    {
        /// <summary>
        /// Draws a drawable (vector or bitmap) at its own size into a bitmap for a map marker.
        /// </summary>
        public static BitmapDescriptor VectorToBitmap(this Context context, int drawableId)
        {
            var drawable = context.GetDrawable(drawableId)!;
            var bitmap = Bitmap.CreateBitmap(drawable.IntrinsicWidth, drawable.IntrinsicHeight, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);

            drawable.SetBounds(0, 0, canvas.Width, canvas.Height);
            drawable.Draw(canvas);

            return BitmapDescriptorFactory.FromBitmap(bitmap);
        }
    }
}
