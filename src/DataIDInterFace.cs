/// <summary>
/// Implementers supply a uint key through the single GetDictionaryKey method.
/// </summary>
public interface DataIDInterFace
{
    uint GetDictionaryKey();
}
