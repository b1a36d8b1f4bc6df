/*
 * Moves a box-pushing worker on a grid of 2-unit cells, counts its steps and records them in a
 * history string that undo and the completion check rely on. Each Go method probes the next two
 * cells with linecasts and only sets target positions. Update then glides the worker and any
 * pushed box toward those targets, and accepts a new move only once the worker has arrived. When
 * every target holds a box, Update saves best steps, stars and unlock state through LevelControl
 * and starts a celebration coroutine. AutoSolving replays a solution string through the same Go
 * methods.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(CharacterController))]
public class LevelMove : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened instance.
	/// </summary>
	public static LevelMove Instance;
	
	public Animator _animator;

	/// <summary>
	/// The grid cell the worker is heading to. Update moves the transform toward it, and equality
	/// with the transform position is the "arrived" test that gates every input.
	/// </summary>
	public Vector3 pos;
	/// <summary>
	/// Destination of the box being moved, two units from where it stood when the push or pull
	/// began.
	/// </summary>
	public Vector3 boxpos;
	/// <summary>
	/// The box last pushed or pulled. It is only assigned by a push or an undone push, so the
	/// completion check needs at least one such move to have happened.
	/// </summary>
	public GameObject boxobject;
	/// <summary>
	/// True while the current move carries a box; every Go call and Undo clear it before probing.
	/// </summary>
	public bool boxmove;
	
	GameObject ObjectGem1;
	GameObject ObjectGem2;
	GameObject ObjectGem3;
	GameObject ObjectGem4;
	 [SerializeField] public GameObject Gem;

	/// <summary>
	/// Linecasts start and end 0.9 units below the transform origin rather than at it.
	/// </summary>
	private float modelOffset = -0.9f;
	
	public string WorkerDirection = "Up";
	
	/// <summary>
	/// Units per second for both the worker and a pushed box, so a 2-unit step takes about a third
	/// of a second.
	/// </summary>
	private float speed = 6f;
	
	public AudioSource SoundMoveBox;
	public AudioSource SoundLevelCompleted;
	public AudioSource SoundEnterLevel;
	public AudioSource LevelMusic;
	
	/// <summary>
	/// Lets the completion block run only once; it is cleared when that block fires and is also
	/// read at the end of StartAutoSolving.
	/// </summary>
	public bool RunCompleted = true;
	
	
	void Awake () {
        Instance = this;
    }
	
	void  Start (){
	
        _animator = GetComponent<Animator>();
		_animator.SetBool("walk", false);
		
	}
	
	/// <summary>
	/// Sets the target to (0, -100, 0) and stops the walk animation; in game mode Update then moves
	/// the worker toward that point.
	/// </summary>
	public void Reset(){
	  pos = new Vector3(0, -100, 0);
	  _animator.SetBool("walk", false);
	}
	
	void  Update (){
		
		// All input, motion and completion logic runs only in game mode; outside it, a worker or
		// box caught mid-move stays where it is.
		if(LevelControl.control.IsGameMode){
		
		
		   //CONTROL KEYBOARD
		   if (Input.GetKeyDown(KeyCode.RightArrow)){
			   if(transform.position == pos){
			     GoRight();
		       }
		   }
		   if (Input.GetKeyDown(KeyCode.LeftArrow)){
			   if(transform.position == pos){
			     GoLeft(); 
			   }
		   }
		   if (Input.GetKeyDown(KeyCode.UpArrow)){
			   if(transform.position == pos){
			     GoUp(); 
			   }
		   }
		   if (Input.GetKeyDown(KeyCode.DownArrow)){
			   if(transform.position == pos){
				 GoDown(); 
			   }
		   }
		   if (Input.GetKeyDown(KeyCode.U)){
			   if(transform.position == pos){
				 LevelControl.control.Undo();
			   }
		   }
		   // N hides the completion message before asking LevelControl for the next level.
		   if (Input.GetKeyDown(KeyCode.N)){
			   if(transform.position == pos){
				 GameObject.Find("Msg_LevelCompleted").SetActive(false);
				 LevelControl.control.NextLevel();
			   }
		   }
		   
		   
		   //CONTROL PAD
		   if(!LevelControl.control.lockControlPad){
		   
		   if(LevelControl.control.rightButtonPress){
			   if(transform.position == pos){
			     GoRight();
		       }
		   }
		   if(LevelControl.control.leftButtonPress){
			   if(transform.position == pos){
			     GoLeft(); 
			   }
		   }
		   if(LevelControl.control.upButtonPress){
			   if(transform.position == pos){
			     GoUp(); 
			   }
		   }
		   if(LevelControl.control.downButtonPress){
			   if(transform.position == pos){
				 GoDown(); 
			   }
		   }
		   
		   }
		   
		   
		   //MOVE BOX
		   if(boxmove){
		   if(boxobject != null){
		   boxobject.transform.position = Vector3.MoveTowards(boxobject.transform.position, boxpos, speed * Time.deltaTime);
		   }
		   }
		   
		   //MOVE OBJECT
		   transform.position = Vector3.MoveTowards(transform.position, pos, speed * Time.deltaTime);
		   
		   
		   //PARAMS ANIMATION
		   if(transform.position == pos){
		       _animator.SetBool("walk", false);
		   } else {
			  if(boxmove){
				  _animator.SetBool("push", true);
				} else {
				  _animator.SetBool("walk", true);
				}
		   }
			
			if(boxmove){
				if(boxobject.transform.position == boxpos){
				  _animator.SetBool("push", false);
				 
				}
			}
							
			//END LEVEL		
			if(boxobject != null){			
			 if(LevelControl.control.Completed == LevelControl.control.Targets)
			 if(transform.position == pos)
			 if(boxobject.transform.position == boxpos){ 
			 if(RunCompleted)
			 if(LevelControl.control.Steps > 0)
			 {
				 
				 LevelControl.control.lockControlPad = true;
				 LevelControl.control.SwitchTo3D();
				 
				
				 // A bonus diamond is earned only on a manual run of a level never solved before
				 // (best 0), in no more steps than the level's reference count. Auto-solving
				 // forfeits it, and IsAutoSolving is cleared here for the next run.
				 LevelControl.control.IsGetBonusDiamond = false;
				 if(!LevelControl.control.IsAutoSolving){
					 if(LevelControl.control.levelBestSteps2[LevelControl.control.currentLevel-1] == 0){
						if(LevelControl.control.Steps <= LevelControl.control.OriginalLevelBestMove2[LevelControl.control.currentLevel-1]){
							LevelControl.control.IsGetBonusDiamond = true;
						}
					 }
				 }
				 LevelControl.control.IsAutoSolving = false;

				
				//SAVE LEVEL BEST
				if(LevelControl.control.levelBestSteps2[LevelControl.control.currentLevel-1] <= 0 || LevelControl.control.Steps < LevelControl.control.levelBestSteps2[LevelControl.control.currentLevel-1]){
					// A stored -1 or 0 is always replaced; otherwise only a smaller count is
					// stored. For example, a best of 30 followed by a run of 28 stores 28.
					LevelControl.control.levelBestSteps2[LevelControl.control.currentLevel-1] = LevelControl.control.Steps;
				}
				// Unlocks the following level, at index currentLevel, by turning -1 into 0, except
				// when the current level is 225; an already unlocked level keeps its value.
				if(LevelControl.control.currentLevel != 225){
				  if(LevelControl.control.levelBestSteps2[LevelControl.control.currentLevel] == -1){
					LevelControl.control.levelBestSteps2[LevelControl.control.currentLevel] = 0;
				  }
				  
				}
				
				//RATE LEVELS
				float ratio;
				int score = 0;
				
				// Ratio of this run's steps to the reference count. With a reference of 20: 21
				// steps gives 1.05 and 3 stars, 22 gives 1.1 and 2, 26 gives 1.3 and 1, and 30
				// gives 1.5 and 0.
				ratio = (float)LevelControl.control.Steps / LevelControl.control.OriginalLevelBestMove2[LevelControl.control.currentLevel-1];
				
			
				if(ratio <= 1.05){
					score = 3;
				} else if( ratio > 1.05 && ratio <= 1.2f){
					score = 2;
				} else if( ratio > 1.2f && ratio <= 1.400){
					score = 1;
				} else {
					score = 0;
				}
				
				// Stars only ever rise, so a worse replay leaves the stored rating as it was.
				if(score > LevelControl.control.levelStars2[LevelControl.control.currentLevel-1]){
					LevelControl.control.levelStars2[LevelControl.control.currentLevel-1] = score;
				}
				
				
				// Saves after the best steps, unlock and stars are all updated, before the
				// celebration starts.
				LevelControl.control.Save();
				
				// Cleared before the coroutine starts because later frames still meet every other
				// condition and would otherwise save and celebrate again.
				RunCompleted = false;
				StartCoroutine(StartDancing(score));
						
		   }
		   }
		   }
			
			
		   
		}
	}
	
		
	
	/// <summary>
	/// Plays the celebration, then fills in the completion message; score is this run's rating, not
	/// the stored one.
	/// </summary>
	IEnumerator StartDancing(int score){

	GameObject player = GameObject.Find("Player");
	Camera cam = GameObject.Find("Main Camera").GetComponent<Camera>();
	
	_animator.SetBool("dance", true);
	yield return new WaitForSeconds(.5f);
	// Turns the Player object to 180 degrees after half a second of dancing.
	player.transform.eulerAngles = new Vector3(0, 180f, 0);
	
	
	 if(Settings.control != null && Settings.control.IsSoundEnable){
								SoundLevelCompleted.Play(); // to play dancing sound with WORKER
							}
	
	// The camera's goal is 3 units up and 2 units back from the player, in world axes.
	Vector3 NewCamPos = player.transform.position +  new Vector3(0,3,-2);
	
	
	
	// MoveTowards returns the goal exactly once it is within one frame's reach, so the loop ends.
	// The pitch is pinned at 50 degrees every frame; at 10 units per second, a 5-unit trip takes
	// half a second.
	do {
	  cam.transform.position = Vector3.MoveTowards(cam.transform.position, NewCamPos, 10f * Time.deltaTime);
	  cam.transform.eulerAngles = new Vector3(50, 0, 0);
	  yield return 0;
	} while(cam.transform.position != NewCamPos);
	
    yield return new WaitForSeconds(2f);
		
	// The message opens 2 seconds after the camera arrives.
	UI_Level.control.Msg_LevelCompleted.Open();
	
	UI_Level.control.LevelCompletedText.text = LevelControl.control.Steps.ToString();
		
	// The best label shows the level's reference count, not the player's saved best.
	UI_Level.control.BestStepsText.text = LevelControl.control.OriginalLevelBestMove2[LevelControl.control.currentLevel-1].ToString();
	
	// The sprite shows this run's rating, which the completion block hands in.
	switch(score){
		case 0 :GameObject.Find("StarsImage").GetComponent<Image>().sprite = UI_Level.control.NoStar;break;
		case 1 :GameObject.Find("StarsImage").GetComponent<Image>().sprite = UI_Level.control.OneStar;break;
		case 2 :GameObject.Find("StarsImage").GetComponent<Image>().sprite = UI_Level.control.TwoStars;break;
		case 3 :GameObject.Find("StarsImage").GetComponent<Image>().sprite = UI_Level.control.ThreeStars;break;
	}
	
		
	// The diamond is awarded at the end of the celebration, with a second Save so that the coin is
	// stored too.
	if(LevelControl.control.IsGetBonusDiamond){
		UI_Level.control.DiamondPlusOne.SetActive(true);
		LevelControl.control.coins += 1;
		LevelControl.control.Save();
	}
	
	_animator.SetBool("dance", false);
			
	}

	
	
	/// <summary>
	/// The first linecast covers the adjacent cell (0 to 2 units), the second the cell beyond it (2
	/// to 4). A hit on a "target" collider counts as free floor.
	/// </summary>
	public void GoRight(){
		 RaycastHit Forward;
		 Physics.Linecast(new Vector3(transform.position.x, transform.position.y + modelOffset, transform.position.z), new Vector3(transform.position.x + 2, transform.position.y + modelOffset, transform.position.z), out Forward);
		 RaycastHit Forward2;
		 Physics.Linecast(new Vector3(transform.position.x + 2, transform.position.y + modelOffset, transform.position.z), new Vector3(transform.position.x + 4, transform.position.y + modelOffset, transform.position.z), out Forward2);
		 // Cleared before probing so a blocked move or a plain walk does not keep moving or
		 // animating the previous box.
		 boxmove = false;
		 
		
		 // A walk counts a step and records "R"; the history holds one letter per step, with S for
		 // the pushing variant, which Undo decodes.
		 if(Forward.collider == null || Forward.collider.tag == "target") {
			 pos += new Vector3(2, 0, 0);
			 LevelControl.control.Steps++;
			 LevelControl.control.StepsHistory += "R";
		 } else if (Forward.collider.tag == "box"){
					    if(Forward2.collider == null || Forward2.collider.tag == "target") {
						if(Settings.control != null && Settings.control.IsSoundEnable){
								SoundMoveBox.Play();
							}
						pos += new Vector3(2, 0, 0);
						LevelControl.control.Steps++;
						LevelControl.control.StepsHistory += "S";
						// Looks the box up by its collider object's name; GameObject.Find returns
						// the first active object with that name.
						boxobject = GameObject.Find(Forward.collider.name);
						boxpos = boxobject.transform.position + new Vector3(2, 0, 0);
						boxmove = true;
						
						}
		  
		 }
		// Facing is set even when the move is blocked, so a blocked press turns the worker without
		// counting a step.
		transform.eulerAngles = new Vector3(0, 90f, 0);	
	}
	
	
	/// <summary>
	/// Same scheme along -x: records L for a walk and M for a push, and faces 270 degrees.
	/// </summary>
	public void GoLeft(){
		 RaycastHit Forward;
		 Physics.Linecast(new Vector3(transform.position.x, transform.position.y + modelOffset, transform.position.z), new Vector3(transform.position.x - 2, transform.position.y + modelOffset, transform.position.z), out Forward);
		 RaycastHit Forward2;
		 Physics.Linecast(new Vector3(transform.position.x - 2, transform.position.y + modelOffset, transform.position.z), new Vector3(transform.position.x - 4, transform.position.y  + modelOffset, transform.position.z), out Forward2);
		 boxmove = false;
		
		 if(Forward.collider == null || Forward.collider.tag == "target") {
			 pos += new Vector3(-2, 0, 0);
			 LevelControl.control.Steps++;
			 LevelControl.control.StepsHistory += "L";
		 } else if (Forward.collider.tag == "box"){
					    if(Forward2.collider == null || Forward2.collider.tag == "target") {
						    if(Settings.control != null && Settings.control.IsSoundEnable){
								SoundMoveBox.Play();
							}
							pos += new Vector3(-2, 0, 0);
							LevelControl.control.Steps++;
							LevelControl.control.StepsHistory += "M";
							boxobject = GameObject.Find(Forward.collider.name);
							boxpos = boxobject.transform.position + new Vector3(-2, 0, 0);
							boxmove = true;
						}
		 }
		
		transform.eulerAngles = new Vector3(0, 270f, 0);		
	}
	
	
	/// <summary>
	/// Same scheme along +z: records U for a walk and V for a push, and faces 0 degrees.
	/// </summary>
	public void GoUp(){
		 RaycastHit Forward;
		 Physics.Linecast(new Vector3(transform.position.x, transform.position.y + modelOffset, transform.position.z), new Vector3(transform.position.x, transform.position.y + modelOffset, transform.position.z + 2), out Forward);
		 RaycastHit Forward2;
		 Physics.Linecast(new Vector3(transform.position.x, transform.position.y + modelOffset, transform.position.z + 2), new Vector3(transform.position.x, transform.position.y  + modelOffset, transform.position.z + 4), out Forward2);
		 boxmove = false;
		 if(Forward.collider == null|| Forward.collider.tag == "target") {
			 pos += new Vector3(0, 0, 2);
			 LevelControl.control.Steps++;
			 LevelControl.control.StepsHistory += "U";
		 } else if (Forward.collider.tag == "box"){
					    if(Forward2.collider == null || Forward2.collider.tag == "target") {
							 if(Settings.control != null && Settings.control.IsSoundEnable){
								SoundMoveBox.Play();
							}
							pos += new Vector3(0, 0, 2);
							LevelControl.control.Steps++;
							LevelControl.control.StepsHistory += "V";
							boxobject = GameObject.Find(Forward.collider.name);
							boxpos = boxobject.transform.position + new Vector3(0, 0, 2);
							boxmove = true;
						}
		 }
		transform.eulerAngles = new Vector3(0, 0, 0);		
	}
	
	/// <summary>
	/// Same scheme along -z: records D for a walk and E for a push, and faces 180 degrees.
	/// </summary>
	public void GoDown(){
		 RaycastHit Forward;
		 Physics.Linecast(new Vector3(transform.position.x, transform.position.y + modelOffset, transform.position.z), new Vector3(transform.position.x, transform.position.y + modelOffset, transform.position.z - 2), out Forward);
		 RaycastHit Forward2;
		 Physics.Linecast(new Vector3(transform.position.x, transform.position.y + modelOffset, transform.position.z - 2), new Vector3(transform.position.x, transform.position.y  + modelOffset, transform.position.z - 4), out Forward2);
		 boxmove = false;
		
		 if(Forward.collider == null|| Forward.collider.tag == "target") {
			 pos += new Vector3(0, 0, -2);
			 LevelControl.control.Steps++;
			 LevelControl.control.StepsHistory += "D";
		 } else if (Forward.collider.tag == "box"){
					    if(Forward2.collider == null || Forward2.collider.tag == "target") {
							if(Settings.control != null && Settings.control.IsSoundEnable){
								SoundMoveBox.Play();
							}
							pos += new Vector3(0, 0, -2);
							LevelControl.control.Steps++;
							LevelControl.control.StepsHistory += "E";
							boxobject = GameObject.Find(Forward.collider.name);
							boxpos = boxobject.transform.position + new Vector3(0, 0, -2);
							boxmove = true;
						}
		 }
		 transform.eulerAngles = new Vector3(0, 180f, 0);		
	}
	
	/// <summary>
	/// Reverses the last step read at index Steps - 1 of StepsHistory, so it depends on the history
	/// length matching Steps. Each letter moves pos back one cell and restores the facing of the
	/// original move.
	/// </summary>
	public void Undo(){
	  
		
		if(LevelControl.control.Steps > 0){
		  if(transform.position == pos){			
				
				boxmove = false;
			
				//UP
				if(LevelControl.control.StepsHistory.Substring(LevelControl.control.Steps - 1, 1) == "U"){
					pos += new Vector3(0, 0, -2);
					transform.eulerAngles = new Vector3(0, 0, 0);
				}
				//DOWN
				if(LevelControl.control.StepsHistory.Substring(LevelControl.control.Steps - 1, 1) == "D"){
					pos += new Vector3(0, 0, 2);
					transform.eulerAngles = new Vector3(0, 180f, 0);
				}
				//LEFT
				if(LevelControl.control.StepsHistory.Substring(LevelControl.control.Steps - 1, 1) == "L"){
					pos += new Vector3(2, 0, 0);
					transform.eulerAngles = new Vector3(0, 270f, 0);
				}
				//RIGHT
				if(LevelControl.control.StepsHistory.Substring(LevelControl.control.Steps - 1, 1) == "R"){
					pos += new Vector3(-2, 0, 0);
					transform.eulerAngles = new Vector3(0, 90f, 0);
				}
				
				
				//V
				if(LevelControl.control.StepsHistory.Substring(LevelControl.control.Steps - 1, 1) == "V"){
					// Undoing a V: the worker steps back one cell, and the box, still one cell
					// ahead in +z, is found by a linecast from the current position and pulled
					// back 2 units along -z alongside the worker.
					pos += new Vector3(0, 0, -2);
					
					RaycastHit forward;
					Physics.Linecast(new Vector3(transform.position.x, transform.position.y + modelOffset, transform.position.z), new Vector3(transform.position.x, transform.position.y + modelOffset, transform.position.z + 2), out forward);
					if(forward.collider.tag == "box"){
							boxobject = GameObject.Find(forward.collider.name);
							boxpos = boxobject.transform.position + new Vector3(0, 0, -2);
							boxmove = true;
					}
					
					transform.eulerAngles = new Vector3(0, 0, 0);
				}
				
				
				//E
				if(LevelControl.control.StepsHistory.Substring(LevelControl.control.Steps - 1, 1) == "E"){
					pos += new Vector3(0, 0, 2);
					
					RaycastHit backward;
					Physics.Linecast(new Vector3(transform.position.x, transform.position.y + modelOffset, transform.position.z), new Vector3(transform.position.x, transform.position.y + modelOffset, transform.position.z - 2), out backward);
					if(backward.collider.tag == "box"){
							boxobject = GameObject.Find(backward.collider.name);
							boxpos = boxobject.transform.position + new Vector3(0, 0, 2);
							boxmove = true;
					}
					
					transform.eulerAngles = new Vector3(0, 180f, 0);
				}
				
				
				//M
				if(LevelControl.control.StepsHistory.Substring(LevelControl.control.Steps - 1, 1) == "M"){
					pos += new Vector3(2, 0, 0);
					
					RaycastHit left;
					Physics.Linecast(new Vector3(transform.position.x, transform.position.y + modelOffset, transform.position.z), new Vector3(transform.position.x - 2, transform.position.y + modelOffset, transform.position.z), out left);
					if(left.collider.tag == "box"){
							boxobject = GameObject.Find(left.collider.name);
							boxpos = boxobject.transform.position + new Vector3(2, 0, 0);
							boxmove = true;
					}
					
					transform.eulerAngles = new Vector3(0, 270f, 0);
				}
				
				
				//S
				if(LevelControl.control.StepsHistory.Substring(LevelControl.control.Steps - 1, 1) == "S"){
					pos += new Vector3(-2, 0, 0);
					
					RaycastHit right;
					Physics.Linecast(new Vector3(transform.position.x, transform.position.y + modelOffset, transform.position.z), new Vector3(transform.position.x + 2, transform.position.y + modelOffset, transform.position.z), out right);
					if(right.collider.tag == "box"){
							boxobject = GameObject.Find(right.collider.name);
							boxpos = boxobject.transform.position + new Vector3(-2, 0, 0);
							boxmove = true;
					}
					
					transform.eulerAngles = new Vector3(0, 90f, 0);
				}
				
				LevelControl.control.Steps--;
				// Truncating to the new Steps keeps the history length equal to the count; for
				// example, "RRS" with Steps 3 becomes "RR".
				LevelControl.control.StepsHistory = LevelControl.control.StepsHistory.Substring(0, LevelControl.control.Steps);
			
			}
						
		}
	}

/// <summary>
/// Locks the pad so held buttons cannot add moves while the solution plays.
/// </summary>
public void AutoSolving(){
LevelControl.control.lockControlPad = true;
StartCoroutine(StartAutoSolving());
}

IEnumerator StartAutoSolving(){
yield return new WaitForSeconds(.2f);
// Each solution character, in either case, maps to a Go call, and the Go call may record a push
// letter as usual. Any other character makes no move but still costs the 1-second wait.
for(int i = 0; i < LevelControl.control.CurrentLevelSolution.Length; i++){
					switch(LevelControl.control.CurrentLevelSolution.Substring(i, 1)){
						case "U":
						case "u":GoUp();break;
						case "D":
						case "d":GoDown();break;
						case "L":
						case "l":GoLeft();break;
						case "R":
						case "r":GoRight();break;
					}
				yield return new WaitForSeconds(1f);
				// Go calls bypass Update's arrival check, so this loop polls every 0.1 seconds
				// until the worker and any carried box have arrived before the next move.
				while(transform.position != pos || boxmove && boxobject.transform.position != boxpos){
					yield return new WaitForSeconds(.1f);
				}
}
// A completed level keeps the pad locked that its completion locked.
if(RunCompleted){
LevelControl.control.lockControlPad = false;
}
}
}
