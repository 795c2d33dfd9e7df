/*
 * Plain data holder for one ranking entry's displayed values.
 */
using UnityEngine;

public class PvPRankItem {

	public int _rank;
	public string _name;
	public int _costumeType;
	public int _starCount;
	public int _grade;
	public string _picUrl;
	public string _comment;
}
