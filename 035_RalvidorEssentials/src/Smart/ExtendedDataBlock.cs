using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System;

namespace Ralvidor.Essentials.Smart
{
    /// <summary>
    /// Обеспечивает дополнителбную обработку внешних данных
    /// </summary>
    public class ExtendedDataBlock
    {
        /// <summary>
        /// Минимальная длина данных в блоке без учета его типа и длины
        /// </summary>
        public const int BlockLengthMin = 16;       //Длина данных в блоке
        /// <summary>
        /// Максимальная длина данных в блоке без учета его типа и длины
        /// </summary>
        public const int BlockLengthMax = 2000;     //Длина данных в блоке
        /// <summary>
        /// type of external-block data
        /// </summary>
        public ExtendedBlockType BlockType { get; private set; }  //Тип данных
        /// <summary>
        /// data contents of external-block
        /// </summary>
        public byte[] contents;   //Непосредственно данные
        /// <summary>
        /// true if data block has understoodable type otherwise false.
        /// if true, content of data block can be used.
        /// </summary>
        public bool Approved = false;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="BlockType"></param>
        public ExtendedDataBlock(ExtendedBlockType BlockType)
        {
            // The only constructor sets Approved, so a block built here starts out approved.
            this.BlockType = BlockType;
            Approved = true;
        }
    }
}
