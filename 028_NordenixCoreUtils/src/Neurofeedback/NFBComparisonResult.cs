/*
 * Holds baseline and session values as two 2D arrays. Deserialize reads the baseline array and
 * then the session array from the same reader, so the data must be written in that order.
 */
using System;
using System.IO;
using Zalbezo.CoreUtils.Helpers;


namespace Nordenix.CoreUtils.Neurofeedback
{
  public class NFBComparisonResult : IExternalSerializable
  {
    public double[,] BaselineValues { get; set; }
    public double[,] SessionValues { get; set; }


    public void Serialize(BinaryWriter writer)
    {
      throw new NotSupportedException();
    }

    public void Deserialize(BinaryReader reader)
    {
      BaselineValues = ArrayHelpers.FromBinaryReader2D(reader);
      SessionValues = ArrayHelpers.FromBinaryReader2D(reader);
    }


  }
}
