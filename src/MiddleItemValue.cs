using UnityEngine;

public class MiddleItemValue : MonoBehaviour {

	/// <summary>
	/// Direction names are stored as free strings; nothing checks their values.
	/// </summary>
	public string OpenPortDirection1;
	public string OpenPortDirection2;
	
	
	void  Start (){
	
	}
	
	void  Update (){
	
	}
}
