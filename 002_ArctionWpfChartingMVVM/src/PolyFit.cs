/*
 * Fits a polynomial of a given order to x and y samples by least squares and evaluates it. The
 * constructor builds a matrix of powers of each x, forms the normal equations with CCMatrix and
 * solves them by QR; both Evaluate overloads then sum powers times coefficients, lowest power
 * first.
 */
using System;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// PolyFit result.
    /// </summary>
    internal class PolyFit 
    {
        private double[] m_xData; // raw x data values
        private double[] m_yData; // raw y data values
        private double[] m_coefficients; // poly coefficients; y = ac[0]+ac[1]*x+ac[2]*x^2...
        private int m_iOrder; // order

        internal PolyFit( double[] _XData, double[] _YData, int _PolynomialOrder )
        {
            if ( _XData.Length != _YData.Length )
                throw new System.IndexOutOfRangeException();

            m_xData = _XData;
            m_yData = _YData;
            // The order must be stored before GetPowers is called, since it sizes the power
            // arrays.
            m_iOrder = _PolynomialOrder;

            int n = _XData.Length;

            CCMatrix A = new CCMatrix( n, _PolynomialOrder + 1 );

            for ( int row = 0; row < n; row++ )
                A.SetRow( GetPowers( _XData[ row ] ), row );

            CCMatrix A_T = CCMatrix.Transpose( A );
            // With Dimension n the y values become an n by 1 column.
            CCMatrix Bvec = new CCMatrix( _YData, n );

            // Example: order 1 with x {0, 1, 2} and y {1, 3, 5} gives A^T A = [[3, 3], [3, 5]] and
            // A^T y = [9, 13], solving to coefficients {1, 2}, so Evaluate(3) returns 7.
            m_coefficients = ( ( A_T * A ).Solve( A_T * Bvec ) ).GetColumn( 0 );

        }

        private double[] GetPowers( double _X )
        {
            double[] powers = new double[m_iOrder+1];
            for ( int t = 0; t <= m_iOrder; t++  )
                powers[t] = Math.Pow(_X, t);

            return powers;
        }

        internal double Evaluate( double _XData )
        {
            double[] powers = GetPowers( _XData );
            double result = 0;

            for ( int t = 0, pcount = powers.Length; t < pcount; t++ )
                result += powers[ t ] * m_coefficients[ t ];

            return result;
        }

        internal double[] Evaluate( double[] _XData )
        {
            int n = _XData.Length;
            double[] yData_polynomialFitted = new double[n];
            
            for ( int t = 0; t < n; t++ )
            {
                double[] powers = GetPowers( _XData[ t ] );

                for ( int t2 = 0, pcount = powers.Length; t2 < pcount; t2++ )
                    yData_polynomialFitted[ t ] += powers[ t2 ] * m_coefficients[ t2 ];
            }

            return yData_polynomialFitted;
        }
        internal int Order { get => m_iOrder; }
        internal double[] Coefficients { get => m_coefficients; }
        internal double[] XData { get => m_xData; }
        internal double[] YData { get => m_yData; }
    }
}
