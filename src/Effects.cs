/*
 * Turns a packed ARGB pixel array into a pencil-sketch image in two stages. ProcessSketch inverts
 * each pixel's gray level and blurs it with a 13 by 13 weighted kernel into _defaultSketch.
 * getColorSketch then color-dodges the plain gray image over that blur, overwriting _defaultSketch
 * with the gray sketch, and shifts each source color to that brightness in _resultSketch.
 * SketchPixels drives both stages, and all state sits in static fields, so the gray result exists
 * only after a color request has run, and IsSketched stops a second color request from
 * recomputing.
 */
namespace SketchEffect
{
    public class Effects
    {
        /// <summary>
        /// Holds the inverted, blurred gray values after ProcessSketch, then the dodged gray sketch
        /// once the first loop of getColorSketch overwrites it in place.
        /// </summary>
        private static int[] _defaultSketch;
        private static int[] _sourcePixels;
        /// <summary>
        /// Colored sketch, returned by reference, so callers share this array with later cached
        /// returns.
        /// </summary>
        private static int[] _resultSketch;
        /// <summary>
        /// Pixel count shared by SketchPixels and getColorSketch; reset from the current source
        /// image on every call.
        /// </summary>
        private static int length;

        /// <summary>
        /// When true, a color request returns the cached _resultSketch; ResetUserScreen in MainPage
        /// clears it for each new photo.
        /// </summary>
        public static bool IsSketched { get; set; }

        public static int[] SketchPixels(int type)
        {
            int height = App.SourceImage.PixelHeight,
                width = App.SourceImage.PixelWidth;
            
            length = height * width;

            // Type 0 asks for the color sketch; any other value returns _defaultSketch, which
            // holds the gray sketch only after a type 0 call has run both stages.
            if (type == 0)
            {

                if (IsSketched)
                {
                    return _resultSketch;
                }
                else
                {
                    IsSketched = true;

                    ProcessSketch(
                        App.SourceImage.Pixels,
                        width, height);
                    return getColorSketch();                    
                }
            }

            return _defaultSketch;
        }       

        private static int[] getColorSketch()
        { 
            // First pass: color dodge of the plain gray over the blurred inverse. In a flat area
            // of gray 100 the inverse is 155, so the factor is 25500 / 101 = 252, near white; a
            // pixel of gray 50 inside a region of gray 100 gives 12750 / 101 = 126, so pixels
            // darker than their surroundings stay dark as pencil lines.
            for (int i = 0; i < length; i++)
            {
                int dodg = (_defaultSketch[i] >> 16) & 0xFF;
                int color = _sourcePixels[i];

                int R = (color >> 16) & 0xFF;
                int G = (color >> 8) & 0xFF;
                int B = (color) & 0xFF;

                int gray = (R + G + B) / 3;
                int factor;

                if (dodg > 255)
                    factor = 255;
                else
                {
                    // The +1 keeps the divisor at least 1 when dodg is 255.
                    factor = 255 * gray / (255 - dodg + 1);
                    factor = factor > 255 ? 255 : factor;
                }

                // Written back into _defaultSketch, so the blur is gone and the array now holds
                // the gray sketch that the second pass and gray requests read.
                _defaultSketch[i] = unchecked((int)0xFF000000) | (factor << 16) | (factor << 8) | factor;
            }

            // Second pass uses each dodged gray value from the first pass as the target brightness
            // for the matching color pixel.
            for (int i = 0; i < length; i++)
            {
                int dodg = (_defaultSketch[i] >> 16) & 0xFF;
                int color = _sourcePixels[i];

                
                int R = (color >> 16) & 0xFF;
                int G = (color >> 8) & 0xFF;
                int B = (color) & 0xFF;

                
                // Luma weights are 30/59/11 percent. Each channel is shifted by the same amount,
                // so a pixel keeps its hue while taking on the dodge brightness. For example, RGB
                // 200,100,0 has luma 119, and with a dodge of 150 it becomes 231,131,31. The shift
                // is negative where the dodge is below the luma, so channels are kept in 0 to 255.
                int gray = (R * 30 + G * 59 + B * 11) / 100;
                int increase = dodg - gray;

                R = (R + increase) > 255 ? 255 : (R + increase) < 0 ? 0 : R + increase;
                G = (G + increase) > 255 ? 255 : (G + increase) < 0 ? 0 : G + increase;
                B = (B + increase) > 255 ? 255 : (B + increase) < 0 ? 0 : B + increase;

                _resultSketch[i] = unchecked((int)0xFF000000) | (R << 16) | (G << 8) | (B);
            }

            return _resultSketch;
        }

        /// <summary>
        /// Fills _defaultSketch from sourcePixels, which must hold width * height row-major ARGB
        /// values; it also allocates _resultSketch and keeps a reference to the source array for
        /// getColorSketch.
        /// </summary>
        private static void ProcessSketch(int[] sourcePixels, int width, int height)
        {
            int length = width * height;
            _defaultSketch = new int[length];
            _sourcePixels = sourcePixels;
            _resultSketch = new int[length];
            int[,] pencilFilter = new int[13, 13]{ 
                                                { 460, 476, 494, 516, 542, 579, 678, 579, 542, 516, 494, 476, 460 },
                                                { 476, 493, 511, 533, 561, 599, 702, 599, 561, 533, 511, 493, 476 },
                                                { 494, 511, 531, 554, 582, 622, 728, 622, 582, 554, 531, 511, 494 },
                                                { 516, 533, 554, 578, 608, 649, 760, 649, 608, 578, 554, 533, 516 },
                                                { 542, 561, 582, 608, 639, 682, 799, 682, 639, 608, 582, 561, 542 },
                                                { 579, 599, 622, 649, 682, 728, 853, 728, 682, 649, 622, 599, 579 },
                                                { 678, 702, 728, 760, 799, 853,1000, 853, 799, 760, 728, 702, 678 },
                                                { 579, 599, 622, 649, 682, 728, 853, 728, 682, 649, 622, 599, 579 },
                                                { 542, 561, 582, 608, 639, 682, 799, 682, 639, 608, 582, 561, 542 },
                                                { 516, 533, 554, 578, 608, 649, 760, 649, 608, 578, 554, 533, 516 },
                                                { 494, 511, 531, 554, 582, 622, 728, 622, 582, 554, 531, 511, 494 },
                                                { 476, 493, 511, 533, 561, 599, 702, 599, 561, 533, 511, 493, 476 },
                            {460,476,494,516,542,579,678,579,542,516,494,476,460 }};
            
            int filterSize = 13;
            // 13 / 2 is 6, so the window runs from 6 pixels before to 6 after the current pixel on
            // each axis.
            filterSize /= 2;

            for (int y = 0; y < height; ++y)
            {
                int yFilterEnd = y + filterSize + 1;

                for (int x = 0; x < width; ++x)
                {
                    int grayValue = 0;
                    int normalizationFactor = 0;
                    int xFilterEnd = x + filterSize + 1;

                    for (int ny = y - filterSize; ny < yFilterEnd; ++ny)
                    {
                        for (int nx = x - filterSize; nx < xFilterEnd; ++nx)
                        {
                            // Neighbours outside the image are skipped, not clamped; at corner (0,
                            // 0) only the 7 by 7 lower-right part of the window counts, and
                            // dividing by the sum of just those weights keeps edge pixels as
                            // bright as interior ones.
                            if (ny > -1 && ny < height && nx > -1 && nx < width)
                            {
                                int pixel = sourcePixels[nx + ny * width];

                                byte R = (byte)(pixel >> 16);
                                byte G = (byte)(pixel >> 8);
                                byte B = (byte)(pixel);

                                // Shifts image coordinates back to kernel indices 0 to 12, so the
                                // centre weight 1000 lands on the current pixel.
                                int weight = pencilFilter[ny - (y - filterSize),
                                    nx - (x - filterSize)];

                                // The channel average is inverted, so light areas contribute low
                                // values to the blur.
                                grayValue += (255 - (R + G + B) / 3) * weight;

                                normalizationFactor += weight;
                            }
                        }
                    }

                    // The center pixel is always in bounds, so normalizationFactor is never zero.
                    grayValue /= normalizationFactor;

                    // grayValue is a weighted average of values from 0 to 255, so it fits each
                    // channel without masking.
                    _defaultSketch[y * width + x] = unchecked((int)0xFF000000) |

                                                    (grayValue << 16) |
                                                    (grayValue << 8) |
                                                    (grayValue);
                }
            }
        }
    }
}
