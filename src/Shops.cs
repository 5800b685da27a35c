/// <summary>
/// Shop identifiers stored as byte values, with Otter as 0 and Sify as 1.
/// </summary>
public enum Shops : byte {
    Otter,Sify
}
