/*
 * Turns the band list from BandDefinition.NordenixBandDefinitions() into display entries, copying
 * each band's label and Hz limits and attaching a colour picked by label. The output keeps the
 * source order and has one entry per band.
 */
using System.Collections.Generic;
using Zalbezo.Common.DataTypes.Eeg;
using Nordenix.Arction.Control.RealtimeSpectrum;

namespace Nordenix.Common.WPF.Consts
{
    public static class BandDefinitions
    {
        /// <summary>
        /// Builds a display entry for each Nordenix band, keeping the band's label and Hz limits
        /// and adding a hex colour.
        /// </summary>
        public static List<BandDefinitionInfo> List()
        {
            // Local helper so the copy of Label, FMinHz and FMaxHz happens in one place; the
            // colour is whatever the switch below chose.
            BandDefinitionInfo GenerateInfo(BandDefinition definition, string color)
            {
                return new BandDefinitionInfo() { Label = definition.Label, FMinHz = definition.FMinHz, FMaxHz = definition.FMaxHz, Color = color };
            }
            List<BandDefinitionInfo> bandInfos = new List<BandDefinitionInfo>();

            var defs = BandDefinition.NordenixBandDefinitions().Bands;
            foreach (var bandDefinition in defs)
            {
                // Stays empty when the label matches no case below, so an unknown or renamed band
                // still gets an entry, only with an empty Color.
                var color = string.Empty;

                // A string switch compares exactly and case-sensitively, so "alpha" or "HighBeta"
                // fall through to the empty colour; only "High Beta" with the space matches.
                switch (bandDefinition.Label)
                {
                    case "Delta": 
                        color = "#ff00ff";
                        break;
                    case "Theta": 
                        color = "#bb00ff";
                        break;
                    case "Alpha": 
                        color = "#b9a6ff";
                        break;
                    case "Alpha1": 
                        color = "#6696ff";
                        break;
                    case "Alpha2": 
                        color = "#00d9ff";
                        break;
                    case "Beta": 
                        color = "#00ffa2";
                        break;
                    case "Beta1": 
                        color = "#00ff1a";
                        break;
                    case "Beta2": 
                        color = "#6aff00";
                        break;
                    case "Beta3": 
                        color = "#f2ff00";
                        break;
                    case "High Beta": 
                        color = "#ff8800";
                        break;
                    case "Gamma": 
                        color = "#ff0000";
                        break;
                }
                
                bandInfos.Add(GenerateInfo(bandDefinition, color)); 
            }
            
            return bandInfos;
        }
    }
}
