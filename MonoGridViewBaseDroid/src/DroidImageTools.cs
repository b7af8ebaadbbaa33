/*
 * Helpers for decoding local images. CalculateInSampleSize picks a power-of-two downscale factor
 * from the bounds that a bounds-only decode leaves in the options. RotateBitmap turns a decoded
 * bitmap upright using the EXIF orientation stored in the image file. The image loader calls them
 * in that order, so it samples first and then rotates the smaller result.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Media;

namespace MonoGridView.Base.Droid
{
	public static class DroidImageTools
    {
        public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            var height = options.OutHeight;
            var width = options.OutWidth;

            int inSampleSize = 1;
            if (height > reqHeight || width > reqWidth)
            {
                var halfHeight = height / 2;
                var halfWidth = width / 2;

                // The factor doubles while both halved sides, divided by it, still reach the
                // request, so neither side shrinks below it. For example, a 4000x3000 image with a
                // 100x100 request halves to 2000x1500, goes 1, 2, 4, 8, 16 and stops at 16, which
                // gives about 250x187.
                while (halfHeight / inSampleSize >= reqHeight && halfWidth / inSampleSize >= reqWidth)
                {
                    inSampleSize *= 2;
                }
            }

            return inSampleSize;
        }

        public static Bitmap RotateBitmap(Bitmap bitmap, string filepath)
        {
            if (bitmap == null || string.IsNullOrEmpty(filepath))
            {
                return bitmap;
            }

            try
            {
                var exif = new ExifInterface(filepath);

                var matrix = new Matrix();
                var orientation = exif.GetAttributeInt(ExifInterface.TagOrientation,
                                                       (int)Orientation.Normal);
                switch (orientation)
                {
                    case (int)Orientation.Rotate90:
                        matrix.PostRotate(90);
                        break;
                    case (int)Orientation.Rotate180:
                        matrix.PostRotate(180);
                        break;
                    case (int)Orientation.Rotate270:
                        matrix.PostRotate(270);
                        break;
                    // Normal, undefined and mirrored orientations land here and get the input back
                    // unchanged, as any exception does.
                    default:
                        return bitmap;
                }
		return Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
            }
            catch (Exception)
            {
		return bitmap;
            }
	}
    }
}
