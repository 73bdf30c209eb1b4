/*
 * Parser contract that exposes a settable Encoding and a Parse method turning one input string
 * into a List of ryegt.
 */
using System.Collections.Generic;
using System.Text;
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal interface ITextParser
    {
        #region Properties.
        System.Text.Encoding Encoding { get; set; }
        #endregion
        #region Methods.
        List<ryegt> Parse(string input);
        #endregion
    }
}
