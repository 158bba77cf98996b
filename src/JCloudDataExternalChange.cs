using System;

/// <summary>
/// Why stored data changed elsewhere, and which keys changed.
/// </summary>
public class JCloudDataExternalChange
{
    public JCloudDataChangeReason Reason {get;set;}
    public JCloudKeyValueChange[] ChangedKeyValues {get; set; }
}

/// <summary>
/// Values are held as Object, so check the matching value type before casting each one.
/// </summary>
public class JCloudKeyValueChange
{
    /// <summary>
    /// The changed key.
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// The old value type.
    /// </summary>
    public JCloudDataValueType OldValueType { get; set; }

    /// <summary>
    /// Old data value.
    /// </summary>
    public Object OldValue { get; set; }

    /// <summary>
    /// New value type.
    /// </summary>
    public JCloudDataValueType NewValueType { get; set; }

    /// <summary>
    /// The new data value.
    /// </summary>
    public Object NewValue { get; set; }
}
