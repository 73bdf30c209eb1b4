// Stand-in for the MATLAB Compiler SDK arrays (MathWorks.MATLAB.NET.Arrays): the arrays hold and convert the .NET values
// put in them; no MATLAB Runtime is behind them.
using System;

namespace MathWorks.MATLAB.NET.Arrays
{
    public abstract class MWArray : IDisposable
    {
        public static implicit operator MWArray(string text) => new MWCharArray(text);

        public void Dispose()
        {
        }
    }

    /// <summary>A numeric matrix; a vector is held as a 1×N row, as MATLAB does.</summary>
    public class MWNumericArray : MWArray
    {
        private readonly Array _data;

        public MWNumericArray(double[] row)
        {
            var data = new double[1, row.Length];
            for (var i = 0; i < row.Length; i++) data[0, i] = row[i];
            _data = data;
        }

        public MWNumericArray(double[,] matrix)
        {
            _data = (double[,])matrix.Clone();
        }

        public MWNumericArray(float[,] matrix)
        {
            _data = (float[,])matrix.Clone();
        }

        public bool IsFloat => _data is float[,];

        public bool IsDouble => _data is double[,];

        public Array ToArray() => (Array)_data.Clone();

        public static implicit operator MWNumericArray(double[,] matrix) => new MWNumericArray(matrix);

        public override string ToString() => string.Join(" ", System.Linq.Enumerable.Cast<object>(_data));
    }

    public class MWCharArray : MWArray
    {
        private readonly string _text;

        public MWCharArray(string text)
        {
            _text = text ?? "";
        }

        public override string ToString() => _text;
    }

    public class MWStringArray : MWArray
    {
        private readonly string[] _strings;

        public MWStringArray(params string[] strings)
        {
            _strings = strings;
        }

        public override string ToString() => string.Join(Environment.NewLine, _strings);
    }

    /// <summary>A cell matrix, indexed from 1 as in MATLAB.</summary>
    public class MWCellArray : MWArray
    {
        private readonly MWArray[,] _cells;

        public MWCellArray(int rows, int columns)
        {
            _cells = new MWArray[rows, columns];
        }

        public MWArray this[int row, int column]
        {
            get => _cells[row - 1, column - 1];
            set => _cells[row - 1, column - 1] = value;
        }
    }
}
