namespace Bririnor
{
	/// <summary>
	/// DATA of the update-check reply; no field of it is read.
	/// </summary>
	public class UpdateResponseData : MunjaResponseData
	{
	}
}
