using System;
using System.IO;

namespace Zalbezo.CoreUtils.Matlab
{
    /// <summary>
    /// A binary file exchanged with a compiled MATLAB routine in the application data folder: name + "Output.bin"
    /// for what the routine writes, name + "Input.bin" for what it reads. The file starts with the header value.
    /// </summary>
    public abstract class MatlabInputOutputBase
    {
        private readonly string _name;
        private readonly bool _isOutput;
        private readonly int _header;

        protected MatlabInputOutputBase(string name, bool isOutput, int header)
        {
            _name = name;
            _isOutput = isOutput;
            _header = header;
        }

        private string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            _name + (_isOutput ? "Output" : "Input") + ".bin");

        protected abstract void Serialize(BinaryWriter writer);

        protected abstract void DeSerialize(BinaryReader reader);

        public void Read()
        {
            using var reader = new BinaryReader(File.OpenRead(FilePath));
            if (reader.ReadInt32() != _header)
                throw new InvalidDataException(_name + " file header error.");
            DeSerialize(reader);
        }
    }
}
