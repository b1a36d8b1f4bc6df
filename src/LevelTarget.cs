/*
 * Counts the boxes resting on this target by raising LevelControl's Completed when a box collider
 * enters and lowering it when one exits.
 */
using UnityEngine;

public class LevelTarget : MonoBehaviour {
	
	void  Start (){
	
	}
	
	void  Update (){
	
	}
	
	void  OnTriggerEnter ( Collider col  ){
	     if(col.gameObject.tag == "box"){
			LevelControl.control.Completed += 1;		 	 
		}
	}
	
	void  OnTriggerExit ( Collider col  ){
	     if(col.gameObject.tag == "box"){
		  LevelControl.control.Completed -= 1;
		}
	}
}
