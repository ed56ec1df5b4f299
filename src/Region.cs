/*
 * Holds a cloud region entry with its code, host and measured ping, and turns region names into
 * enum values.
 */
using System;

public class Region
{
    public CloudRegionCode Code;
    public string HostAndPort;
    public int Ping;

    /// <summary>
    /// Lowercases the name first because Enum.IsDefined matches member names exactly. Any unknown
    /// name yields CloudRegionCode.none instead of reaching Enum.Parse.
    /// </summary>
    public static CloudRegionCode Parse(string codeAsString)
    {
        codeAsString = codeAsString.ToLower();

        CloudRegionCode code = CloudRegionCode.none;
        if (Enum.IsDefined(typeof(CloudRegionCode), codeAsString))
        {
            code = (CloudRegionCode)Enum.Parse(typeof(CloudRegionCode), codeAsString);
        }

        return code;
    }

    /// <summary>
    /// Uses the same lookup for flags; an unknown name returns the zero value.
    /// </summary>
    internal static CloudRegionFlag ParseFlag(string codeAsString)
    {
        codeAsString = codeAsString.ToLower();

        CloudRegionFlag inFlag = (CloudRegionFlag)0;
        if (Enum.IsDefined(typeof(CloudRegionFlag), codeAsString))
        {
            inFlag = (CloudRegionFlag)Enum.Parse(typeof(CloudRegionFlag), codeAsString);
        }

        return inFlag;
    }

    public override string ToString()
    {
        return string.Format("'{0}' \t{1}ms \t{2}", Code, Ping, this.HostAndPort);
    }
}
