/*
 * Holds the NFBWake output as a list of ASCII strings read into Labels; the type only reads data,
 * because writing throws.
 */
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Matlab;
using System;
using System.Collections.Generic;
using System.IO;

namespace NordeNix.Common.ML2Wrapper.Neurofeedback {
    public class NFBWakeOutputData : MatlabInputOutputBase {

        public List<String> Labels { get; set; }

        public NFBWakeOutputData()
            : base("NFBWake", true, 6286) {
        }

        protected override void DeSerialize(BinaryReader reader) {
            // Replaces Labels with the list the helper reads from the reader's current position.
            this.Labels = BinaryFileHelper.ReadASCIIListOfStrings(reader);
        }

        protected override void Serialize(BinaryWriter writer) {
            //Not supported, we don't pass in anything to the dll
            throw new NotSupportedException();
        }
    }
}
