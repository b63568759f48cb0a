/*
 * Chooses the WPF DataTemplate for a channel configuration by reading its ChannelType. It returns
 * one of four template properties, each of which must be assigned beforehand.
 */
using IxneNia.Models;
using PeltevanLib;
using System.Windows;
using System.Windows.Controls;

namespace IxneNia.DataTemplates
{
    public class ConfigDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TC { get; set; }
        public DataTemplate RTD { get; set; }
        public DataTemplate AN { get; set; }
        public DataTemplate None { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item throws ArgumentNullException; a non-SignalUserConfig item makes the cast
            // yield null, so reading ChannelType throws.
            ArgumentNullException.ThrowIfNull(item);

            PeltevanChanType type = (item as SignalUserConfig).ChannelType;

            switch (type)
            {
                case PeltevanChanType.TC:
                    return TC;
                case PeltevanChanType.RTD:
                    return RTD;
                case PeltevanChanType.AN:
                    return AN;
                case PeltevanChanType.NONE:
                // NONE and any unlisted type fall back to the None template, which is null if
                // never assigned.
                default:
                    return None;
            }
        }
    }
}
