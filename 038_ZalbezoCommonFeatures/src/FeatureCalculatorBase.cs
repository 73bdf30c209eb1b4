/*
 * Exposes feature titles as a list that only derived classes may assign.
 */
using System;
using System.Collections.Generic;

namespace Zalbezo.Common.Features
{
    public class FeatureCalculatorBase 
    {
        public List<String> FeatureTitles { get; protected set; }
        public FeatureCalculatorBase()
        {
        }
    }
}
