/// <summary>
/// Plain record of one network message: its NetworkMessageType, two object ids and a string
/// parameter, all set by the constructor.
/// </summary>
public class DataItem
{
	public NetworkMessageType TypeOfData;
	public int DataObjectId, OtherObjectId;
	public string Parameter;

	public DataItem(NetworkMessageType typeOfData, int dataObjectId, string parameter, int otherObjectId)
	{
		TypeOfData = typeOfData;
		DataObjectId = dataObjectId;
		Parameter = parameter;
		OtherObjectId = otherObjectId;
	}
}
