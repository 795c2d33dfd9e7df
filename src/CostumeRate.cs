/// <summary>
/// Twelve costume rates ordered c through tss, valued 0 to 11.
/// </summary>
public enum CostumeRate
{
	c,
	cc,
	b,
	bb,
	a,
	aa,
	s,
	ss,
	ds,
	dss,
	ts,
	tss,
}
