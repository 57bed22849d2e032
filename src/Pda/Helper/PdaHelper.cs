/*
 * Reflection and conversion helpers for the PDA layer. SetValue and GetValue write or read a
 * public property found by exact name on the static type T, and GetColumnDescription returns that
 * property's SqlSugar column caption; all three throw the Pda1008 error with the name when no
 * property matches. IsEquals compares two values by their text, ObjectToMap flattens an object's
 * readable properties into a dictionary, and GetBitmapData re-encodes image bytes as a
 * one-bit-per-pixel BMP. The only shared state is the DecimalPrecision format.
 */
using Admin.NET.Core;

using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Application.Service.Pda.Bill.Interface;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Lanvirex.Application.Pda.Helper;

public class PdaHelper
{
    /// <summary>
    /// Shared format string that callers pass to decimal.ToString; with the default, 2.5000 prints
    /// as "2.5" and 3 prints as "3". Changing it changes every caller at once.
    /// </summary>
    public static string DecimalPrecision { get; set; } = "0.###";


    #region -----------------
    public static T SetValue<T>(T t, string propertyName, object value)
    {
        var property = typeof(T).GetProperty(propertyName);

        if (property == null)
        {
            throw Oops.Bah(PdaErrorCode.Pda1008, propertyName);
        }

        // Convert.ChangeType first converts the value to the property's type, so "5" assigned to
        // an int property stores 5; a value that cannot convert makes ChangeType throw.
        property.SetValue(t, Convert.ChangeType(value, property.PropertyType));
        return t;
    }
    public static object GetValue<T>(T t, string propertyName)
    {
        // An ExtensionObject is read through its indexer instead of by reflection, so its keys
        // need no matching property.
        if (t is ExtensionObject eo)
        {
            return eo[propertyName];
        }
        var property = typeof(T).GetProperty(propertyName);
        if (property == null)
        {
            throw Oops.Bah(PdaErrorCode.Pda1008, propertyName);
        }

        return property.GetValue(t);
    }

    public static string GetColumnDescription<T>(T t, string propertyName) where T : EntityBaseId
    {
        var property = typeof(T).GetProperty(propertyName);
        if (property == null)
        {
            throw Oops.Bah(PdaErrorCode.Pda1008, propertyName);
        }

        // A property without a SugarColumn attribute uses its own name as the caption.
        if (property.GetCustomAttributes(typeof(SqlSugar.SugarColumn), true).FirstOrDefault() is not SqlSugar.SugarColumn column)
        {
            return propertyName;
        }
        return column.ColumnDescription;
    }

    public static bool IsEquals(object a, object b)
    {
        // Interpolation turns null into an empty string, so IsEquals(null, "") and IsEquals(1,
        // "1") both return true.
        var astr = $"{(a)}";
        var bstr = $"{(b)}";
        return astr.Equals(bstr, StringComparison.OrdinalIgnoreCase);
    }





    public static Dictionary<string, object> ObjectToMap(object obj, bool isIgnoreNull = false)
    {
        // Keys ignore case, so two public properties whose names differ only in case would make
        // Add throw.
        Dictionary<string, object> dictionary = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        PropertyInfo[] properties = obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
        foreach (var property in properties)
        {
            MethodInfo getMethod = property.GetGetMethod();
            if (getMethod != null && getMethod.IsPublic)
            {
                // When isIgnoreNull is false, every readable property is added, including those
                // whose value is null.
                if (getMethod.Invoke(obj, null) != null || !isIgnoreNull)
                {
                    dictionary.Add(property.Name, getMethod.Invoke(obj, null));
                }
            }
        }
        return dictionary;
    }

    public static byte[]? GetBitmapData(byte[] bitmapBytes)
    {
        var bytes = bitmapBytes;
        var stream = new MemoryStream();
        var mStream = new MemoryStream();
        Bitmap? bit = null;
        Bitmap? newBm = null;
        try
        {
            stream = new MemoryStream(bytes);
            bit = System.Drawing.Image.FromStream(stream) as Bitmap;
            var img75 = stream.ToArray();
            var width = bit!.Width;
            var height = bit.Height;
            // Cloning into Format1bppIndexed reduces the image to one bit per pixel before it is
            // saved as BMP.
            newBm = bit.Clone(new Rectangle(0, 0, bit.Width, bit.Height), PixelFormat.Format1bppIndexed);
            newBm.Save(mStream, ImageFormat.Bmp);
            return mStream.ToArray();
        }
        finally
        {
            // The streams and bitmaps are disposed here whether the conversion succeeds or throws.
            stream.Dispose();
            mStream.Dispose();
            if (bit != null)
            {
                bit.Dispose();
                bit = null;
            }
            if (newBm != null)
            {
                newBm.Dispose();
                newBm = null;
            }
        }
    }
    #endregion
}
