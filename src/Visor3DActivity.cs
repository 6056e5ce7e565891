/*
 * Viewer for the object at /Planet: one-finger drags turn the planet, and two-finger pinches move
 * the camera between 12 and 18 units away. Fog and the far clip plane follow that distance. Awake
 * finds the camera rig, Start calls Init to read the current distance and rotation, and LateUpdate
 * handles all input each frame. While no finger touches the screen, the planet's rotation is reset
 * to zero and its first child keeps its world pose. Zoom and rotation can be switched off
 * separately or blocked for a set time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class Visor3DActivity : Activity {
	protected static Visor3DActivity _instance;

	public bool b_active_zoom = true;
	public bool b_zoom_enable = true;

	public bool b_active_rot;

	public GameObject cam;

	public Transform target;
	public Transform target2;

	/// <summary>
	/// Zoom is clamped between minDistance and maxDistance, with the camera on the negative z axis
	/// at that distance.
	/// </summary>
	private float distance = 18.0f;
	private float maxDistance = 18.0f;
	private float minDistance = 12.0f;
	private int zoomRate = 60;
	private float dampening = 10.0f;
	float xDeg;
	float yDeg;
	float currentDistance;
	public float desiredDistance;

	Quaternion currentRotation;
	Quaternion desiredRotation;
	Quaternion rotation;
	Vector3 position;

	private float ini_touch_x;
	private float ini_touch_y;

	private float this_touch_x;
	private float this_touch_y;

	/// <summary>
	/// Overwritten with 1.5 in LateUpdate before each use.
	/// </summary>
	private float peso = 80000;
	/// <summary>
	/// Reference width for the pinch gain: 0.0006 * 2000 / Screen.width gives 0.001 on a
	/// 1200-pixel-wide screen.
	/// </summary>
	private float p_screen = 2000;

	private float distance_prev = 0f;
	private float zoom_value = 0f;

	GameObject character;

	public bool b_first_touch = true;
	public Camera main_camera;

	private bool b_mouse_down = false;
	float ini_mouse_down = 0f;

	int touch_id = 0;

	public static Visor3DActivity getInstance(){
		if(_instance == null){
			_instance = new GameObject("Visor3D").gameObject.AddComponent<Visor3DActivity>();
			
			ActivityManager.getInstance().register(_instance);

			moveToActivitiesGroup(_instance);

			ActivityManager.getInstance().addActivityToExceptionList(_instance);
		}
		
		return _instance;
	}

	/// <summary>
	/// Opening twice returns false and leaves the state alone.
	/// </summary>
	public override bool init(){
		if(_state == State.OPENED){
			return false;
		}

		setState = State.OPENED;

		return true;
	}

	public override bool finish(){
		if(_state == State.CLOSED || _state == State.CLOSING){
			return false;
		}

		setState = State.CLOSED;

		return true;
	}

	public void enableZoom(bool is_active){
		b_active_zoom = is_active;
	}

	public void enableRot(bool is_active){
		b_active_rot = is_active;
	}

	public void disableAllInteractions(){
		enableZoom (false);
		enableRot (false);
	}

	public void enableAllInteractions(){
		enableZoom (true);
		enableRot (true);
	}

	public void resetCamera(){
		zoom_value = 0f;

		if(cam != null){
			cam.transform.localPosition = new Vector3 (0f, 0f, 0f);
			cam.transform.localEulerAngles = new Vector3 (0f, 0f, 0f);
		}

		Init ();

		desiredDistance = distance;
	}

	public void setZoomOut(){
	}

	public void setZoomIn(){
	}

	/// <summary>
	/// Wraps by a single turn: -400 becomes -40, and values from -360 to 360 come back unchanged.
	/// </summary>
	private static float limitAngle(float angle){

		if (angle < -360) {
			angle += 360;
		}
		if (angle > 360) {
			angle -= 360;
		}

		return angle;
	}

	/// <summary>
	/// Finds the planet, its first child and the character on the first call. It then takes the
	/// camera's current distance to the planet as both current and desired distance, so nothing
	/// zooms at start.
	/// </summary>
	private void Init(){

		if(!target){
			target = GameObject.Find("/Planet").transform;
			target2 = GameObject.Find ("/Planet").transform.GetChild(0);

			character = GameObject.Find ("/Planet/Planet_null/Character");
		}

		distance = Vector3.Distance(cam.transform.position, target.position);
		currentDistance = distance;
		desiredDistance = distance;

		position = cam.transform.position;
		rotation = target.transform.rotation;
		currentRotation = target.transform.rotation;
		desiredRotation = target.transform.rotation;

		xDeg = Vector3.Angle(Vector3.right, target.transform.right );
	}

	void Awake () 
	{
		cam = GameObject.Find ("/Camera_null");
		main_camera = cam.transform.GetChild (0).GetComponent<Camera> ();

		float targetaspect = (float)Screen.width /(float) Screen.height;
	}

	void Start(){
		Init();
	}

	/// <summary>
	/// True only when there is at least one touch and the EventSystem reports that the first finger
	/// is not over a UI element.
	/// </summary>
	private bool checkTouchConditions(){

		if (Input.touchCount > 0) {
			if (!EventSystem.current.IsPointerOverGameObject (Input.GetTouch (0).fingerId)) {
				return true;
			} else {
				return false;
			}
		} else {
			return false;
		}
	}

	/// <summary>
	/// Turns zoom and rotation off for _time seconds and then turns both on, even if one was off
	/// before the call; nothing happens when both are already off.
	/// </summary>
	public void blockInteractions(float _time){

		if(b_active_zoom || b_active_rot) {
			StartCoroutine (blockInteractionsWait (_time));
		}
	}

	private IEnumerator blockInteractionsWait(float _time){

		disableAllInteractions ();

		yield return new WaitForSeconds(_time);

		enableAllInteractions ();
	}

	void LateUpdate () 
	{
		// Rearms b_first_touch whenever no touch is usable, so the next drag starts without a
		// jump.
		if (!checkTouchConditions()) {
			b_first_touch = true;
		}
			
		// On a press, rotation is enabled only when checkTouchConditions accepts the current
		// touch.
		if (Input.GetMouseButtonDown (0)) {
			if (checkTouchConditions ()) {
				enableRot (true);
			} else {
				enableRot (false);
			}
		}

		if (Input.touchCount == 0) {
			if(b_active_zoom){
				enableRot (false);
			}

			// The child is detached before the planet's rotation is zeroed and reattached with its
			// world position kept, so it does not move while the planet resets; xDeg and yDeg
			// restart at zero to match.
			target2.SetParent (target.transform.parent, true);
			target.transform.localEulerAngles = new Vector3 (0, 0, 0);
			desiredRotation = target.transform.localRotation;
			currentRotation = target.transform.localRotation;
			xDeg = 0;
			yDeg = 0;
			target2.SetParent (target.transform, true);
		}

		if (state == State.OPENED) { 

			if (Input.touchCount == 0 || Input.touchCount == 2) {
				b_first_touch = true;
				ini_touch_x = 0;
			}

			if(Input.touchCount <= 1){

				zoom_value = 0;
				distance_prev = 0f;
			}

			if (Input.touchCount == 1 || Input.GetMouseButton(0)) {

				if (condition == Condition.CONDITION_NONE && b_active_rot ) { 

					Touch touch = Input.GetTouch (0);

					// Example: on a 1024-pixel-wide screen, a 10-pixel drag in a 0.016-second
					// frame gives 10 * 0.016 * 4 = 0.64, and then 0.64 * 1.5 * 1024 / 1024 = 0.96
					// degrees added to xDeg. The first frame of a drag is zeroed to avoid a jump.
					this_touch_x =  touch.deltaPosition.x * Time.deltaTime * 4;
					this_touch_y =  touch.deltaPosition.y * Time.deltaTime * 4;

					if (b_first_touch) {
						this_touch_x = 0f;
						this_touch_y = 0f;
						b_first_touch = false;
					} 

					peso = 1.5f;

					xDeg += ((this_touch_x * peso * 1024) / Screen.width);
					yDeg += ((this_touch_y * peso * 1024) / Screen.width);

					desiredRotation = Quaternion.Euler (yDeg, -xDeg, 0);
				}
			}
				
			currentRotation = target.transform.localRotation;
			// The factor deltaTime * 10 moves the planet about 16% of the remaining angle per
			// frame at 60 frames per second, so the rotation eases toward the target.
			rotation = Quaternion.Lerp(currentRotation, desiredRotation, Time.deltaTime * 10);
			target.transform.localRotation = rotation;

			if (b_zoom_enable) {
				if (Input.touchCount == 2 && condition == Condition.CONDITION_NONE && b_active_zoom) {

					Touch touch0 = Input.GetTouch (0);
					Touch touch1 = Input.GetTouch (1);

					float pinch_gain = 0;

					pinch_gain = 0.0006f * p_screen / Screen.width;

					// zoom_value is the change in finger spread since the last frame, times
					// pinch_gain. The first pinch frame only records distance_prev. Example: a
					// spread that grows by 50 pixels with a gain of 0.001 gives a zoom_value of
					// 0.05.
					if (distance_prev != 0f) {
						if ((Vector2.Distance (new Vector2 (touch0.position.x, touch0.position.y), new Vector2 (touch1.position.x, touch1.position.y)) - distance_prev) > 0) {
							zoom_value = ((Vector2.Distance (new Vector2 (touch0.position.x, touch0.position.y), new Vector2 (touch1.position.x, touch1.position.y)) - distance_prev) * pinch_gain);
						} else if ((Vector2.Distance (new Vector2 (touch0.position.x, touch0.position.y), new Vector2 (touch1.position.x, touch1.position.y)) - distance_prev) < 0) {
							zoom_value = ((Vector2.Distance (new Vector2 (touch0.position.x, touch0.position.y), new Vector2 (touch1.position.x, touch1.position.y))- distance_prev) * pinch_gain);
						} else {
							zoom_value = 0;
						}
					} else {
						zoom_value = 0;
					}
					distance_prev = Vector2.Distance (new Vector2 (touch0.position.x, touch0.position.y), new Vector2 (touch1.position.x, touch1.position.y));
				}
			}
		}

		if (b_zoom_enable) {
			// The clamp runs before this frame's change, so desiredDistance can leave the 12 to 18
			// range until the next frame; the camera position is clamped again. Continuing the
			// example at 18 units and 0.016 seconds: 0.05 * 0.016 * 60 * 18 is about 0.86, so
			// desiredDistance falls to about 17.14.
			desiredDistance = Mathf.Clamp (desiredDistance, minDistance, maxDistance);
			currentDistance = Mathf.Lerp (currentDistance, desiredDistance, Time.deltaTime * dampening);
			desiredDistance -= zoom_value * Time.deltaTime * zoomRate * Mathf.Abs (desiredDistance);
		}

		// The camera covers 5 * deltaTime of the remaining way to (0, 0, -distance) each frame, so
		// zoom changes ease in.
		cam.transform.position = Vector3.Lerp(cam.transform.position, new Vector3(0f,0f,-Mathf.Clamp(desiredDistance,minDistance,maxDistance)),5f*Time.deltaTime);

		// Fog and the far plane shift with zoom: at 12 units the fog spans 6.5 to 9.5 and the far
		// clip is 11; at 18 units these become 12.5, 15.5 and 17.
		RenderSettings.fogStartDistance = 6.5f + (-cam.transform.position.z - minDistance);
		RenderSettings.fogEndDistance = 9.5f + (-cam.transform.position.z - minDistance);
		Camera.main.farClipPlane = 11f + (-cam.transform.position.z - minDistance);
	}
}
