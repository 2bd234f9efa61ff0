namespace LitJson
{
	/// <summary>
	/// ObjectMetadata names this type, which the LitJson package keeps internal.
	/// </summary>
	internal struct PropertyMetadata
	{
	}
}
