namespace Common
{
	public delegate void NVoidEventHandler();

	public delegate void NvoidEventSetBoolHandler(bool isBool);

	public delegate void NvoidEventSetIntHandler(int value);

	public delegate void NVoidEventSetObjectHandler(object obj);
}
