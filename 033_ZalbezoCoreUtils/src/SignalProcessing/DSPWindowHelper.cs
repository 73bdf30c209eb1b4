/*
 * Builds FFT window coefficient arrays. One method computes a four-term Blackman-Harris window
 * directly. The other maps each FFTWindowType to a MathNet.Numerics window generator, builds a
 * tapered flat-top cosine window by hand, or returns all ones.
 */
using System;
using MathNet.Numerics;

namespace Zalbezo.CoreUtils.SignalProcessing
{
    public class DSPWindowHelper : IDSPWindowHelpers
    {
        /// <inheritdoc/>
        public double[] GenerateBlackmanHarrisWindow(int windowLength )
        {
            // g spans half a period over windowLength-1 steps, so the window is symmetric. Both
            // ends come to 0.35875-0.48829+0.14128-0.01168 = 0.00006, and at i =
            // (windowLength-1)/2 the cosines are -1, 1 and -1, giving 1.0.
            double g = Math.PI / (windowLength - 1);
            double[] window = new double[windowLength];
            for (int i = 0; i < windowLength; i++)
            {
                window[i] = 0.35875 - 0.48829 * Math.Cos(2 * i * g) + 0.14128 * Math.Cos(4 * i * g) - 0.01168 * Math.Cos(6 * i * g);
            }
            return window;
        }

        public double[] GenerateWindow(FFTWindowType type, int length)
        {
            double[] window;
            switch (type)
            {
                case FFTWindowType.Hanning:
                    window = Window.Hann(length);
                    break;
                case FFTWindowType.Hamming:
                    window = Window.HammingPeriodic(length);
                    break;
                case FFTWindowType.Blackman:
                    window = Window.Blackman(length);
                    break;
                case FFTWindowType.BlackmanHarris:
                    window = Window.BlackmanHarris(length);
                    break;
                case FFTWindowType.BlackmanNuttall:
                    window = Window.BlackmanNuttall(length);
                    break;
                case FFTWindowType.Barlett:
                    window = Window.Bartlett(length);
                    break;
                case FFTWindowType.BartlettHann:
                    window = Window.BartlettHann(length);
                    break;
                case FFTWindowType.Cosine:
                    window = Window.Cosine(length);
                    break;
                case FFTWindowType.CosineNG:
                    // Each taper covers 10% of the length and is rounded with Math.Round's default
                    // round-half-to-even. Length 100 gives a taper of 10; length 25 gives 2.5,
                    // which rounds to 2.
                    int taper = (int)Math.Round(0.2 * length / 2.0);
                    window = new double[length];
                    // Rising half-cosine that starts at 0 for i = 0; with length 100 it reaches
                    // about 0.976 at i = 9. When taper is 0 this loop does nothing.
                    for (int i = 0; i < taper; i++)
                    {
                        window[i] = 0.5 * (1 - Math.Cos(Math.PI * i / taper));
                    }

                    // Flat part, up to and including the middle index length/2; only the first
                    // half is filled here.
                    for (int i = taper; i <= length / 2; i++)
                    {
                        window[i] = 1;
                    }

                    // Mirrors the first half onto the second. With length 100, indexes 0..50 are
                    // copied to 99..49, so the falling edge matches the rising one.
                    for (int i = 0; i <= length / 2; i++)
                    {
                        window[length - 1 - i] = window[i];
                    }
                    break ;
                case FFTWindowType.None:
                    window = Generate.Repeat(length, 1.0);
                    break;
                default:
                    // FFTWindowType values not handled above throw ArgumentException.
                    throw new ArgumentException("Invalid FFT Window type.");
            }

            return window;
        }
    }
}
