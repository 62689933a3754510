/*
 * Shows or hides left and right arrows for a draggable armory panel. Trigger contact with an
 * object named Cube or Cube2 turns an arrow on and sets its flag while _buttonCount exceeds 5, and
 * leaving only clears the flag. Update hides arrows with cleared flags once the panel stops moving
 * after a mouse release.
 */
using UnityEngine;



public class Collider_test : MonoBehaviour {
	private GameObject ScreenArmobj;	
	private GameObject ScreenArrow;

	private GameObject m_ArrowLeft;
	private GameObject m_ArrowRight;

	public static int _buttonCount;

	/// <summary>
	/// Static, so all instances share these flags.
	/// </summary>
	private static bool showLeft = true;
	private static bool showRight = true;

	//记录拖拽是否移动停止
	private bool springPanelLoop;
	//记录拖拽开始和结束时所在坐标
	private float M_ScreenArmoryDraggablestart;
	private float M_ScreenArmoryDraggableend;
	int i=1;
	// Use this for initialization
	void Start () {
		// A Rigidbody with gravity off lets this collider receive trigger callbacks without
		// falling.
		gameObject.AddComponent<Rigidbody> ();
		rigidbody.useGravity = false;

		//screenArmoryDraggable
		ScreenArmobj = GameObject.Find ("ScreenArmoryDraggable");
		//screenArmory
		ScreenArrow = GameObject.Find ("ScreenArmory");

		m_ArrowLeft = GameObject.Find ("ScreenArmory").transform.FindChild("Arrow_bydrarivioleft").gameObject;

		
		m_ArrowRight = GameObject.Find ("ScreenArmory").transform.FindChild("Arrow_bydrarivioright").gameObject;

	
	}
	
	// Update is called once per frame
	void Update () {
		//获得手指拖拽开始时坐标
		M_ScreenArmoryDraggablestart = ScreenArmobj.transform.position.x;
		
		// The start and end fields hold this frame's and last frame's x, so their difference is
		// the panel's motion in one frame: 3.00 then 3.10 gives 0.10, above 0.05, so hiding waits.
		if (Input.GetMouseButtonUp (0)) {
			//判断开始和结束时坐标是否相等，
			if (Mathf.Abs (M_ScreenArmoryDraggableend - M_ScreenArmoryDraggablestart) > 0.05f) {
				//已经开始移动了，将变量改为ture是判断移动是否停止
				springPanelLoop = true;
	
			} else {
				//如果没有移动，立刻隐藏已离开的箭头
				if(showLeft==false){
					m_ArrowLeft.SetActive(false);
				}
				
				if(showRight==false){
					m_ArrowRight.SetActive(false);
				}
			}
		}

		// After a release during motion, waits for a frame that moved less than 0.05 before hiding
		// arrows whose flags were cleared.
		if(springPanelLoop==true&&Mathf.Abs(M_ScreenArmoryDraggableend-M_ScreenArmoryDraggablestart)<0.05f){
			if(showLeft==false){
				m_ArrowLeft.SetActive(false);
			}
			
			if(showRight==false){
				m_ArrowRight.SetActive(false);
			}
			springPanelLoop=false;
		}
		
		
		M_ScreenArmoryDraggableend=ScreenArmobj.transform.position.x;
		
	}//update



	//背包物品判断
	void OnTriggerStay(Collider obj) {
		//如果是左边碰撞
		if (obj.gameObject.name == "Cube"&&_buttonCount>5) {
			showLeft=true;
			m_ArrowLeft.SetActive(true);
		} 

		//如果是右边碰撞
		if(obj.gameObject.name=="Cube2"&&_buttonCount>5){
			showRight=true;
			m_ArrowRight.SetActive(true);
		}
		
	}
	
	void OnTriggerExit(Collider obj) {

	if(obj.gameObject.name=="Cube"&&_buttonCount>5){
		showLeft=false;
	}
		
	if(obj.gameObject.name=="Cube2"&&_buttonCount>5){
		showRight=false;
	}
	}

}//class
