using UnityEngine;



//this is a Prologue :)
public class PrologueSceneManager : MonoBehaviour {
	
	/// <summary>
	/// The prologue controller calls PrologueEnd when it finishes; that method does nothing at the
	/// moment.
	/// </summary>
	void Awake(){
		PrologueController.Instance.Init(PrologueEnd);	
	}
	
	void PrologueEnd(){
		
	}
}
