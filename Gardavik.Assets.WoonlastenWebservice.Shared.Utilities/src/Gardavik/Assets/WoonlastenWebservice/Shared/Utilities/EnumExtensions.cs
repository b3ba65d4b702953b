/*
 * Adds an extension that turns an enum value into display text: the member's DescriptionAttribute
 * text when it has one, otherwise the member's own name.
 */
using System;
using System.Linq;
using System.ComponentModel;
  
namespace Gardavik.Assets.WoonlastenWebservice.Shared.Utilities 
{ 
  public static class EnumExtensions
  {
    public static string Description(this Enum @enum)
    {
        string description = string.Empty;
        string enumName = @enum.ToString();
        // Finds the member's field by its ToString name and takes its first DescriptionAttribute;
        // FirstOrDefault yields null when there is none, which selects the fallback.
        DescriptionAttribute attribute = @enum.GetType().GetField(enumName).GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;
 
        if (attribute != null)
        {
            description = attribute.Description;
        }
        else
        {
            description = enumName;
        }
 
        return description;
    }
  }
}
