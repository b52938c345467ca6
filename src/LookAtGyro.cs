/*
 * Moves this object inside a box around a start position and turns it to face a target each frame.
 * While the pointer is idle, the gyroscope nudges the position. A press and drag moves it instead,
 * and releasing after a real drag glides it back to the start over one second. Nothing happens
 * until SetActive(true). Reset changes the start position that both the clamp and the glide use.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAtGyro : MonoBehaviour {
	private float mRatio = 100.0f;
	private float tExtro = 1.0f;
	private float refX = -10;
	private float refY = -10;
	private float deltaX, deltaY = 0;
	
	private Vector3 initPosition;
	private Vector3 initPositionFinger;
	
	private Vector3 initMousePosition = new Vector3();
	
	private bool m_bGyroActive = true;
	private int mFingerID = -1 ;
	private bool isFingering = false;
	private bool isExtro = false;
	private bool hasMoved = false;
	private float tBeginExtro;
	private Vector3 endPosition;
	
	private bool m_bActive;
	
	private bool isGyroMoved = false;
	
	public Vector4 arrayContraint = new Vector4(5,5,5,5);
	
	public Transform target;
	public int iSensitivity = 1;
	
	public bool IsGyroHasMoved
	{
		get
		{
			return isGyroMoved;
		}
	}
	
	public void Reset(Vector3 v)
	{
		// Changes the centre of the clamp and the glide target, not the current position.
		initPosition = v;
	}
	
	// Use this for initialization
	void Start () {
		 Input.multiTouchEnabled = false;
		 Input.gyro.enabled = true;
		// The start position is the local position at Start, unless Reset replaces it later.
		initPosition = transform.localPosition;
		refX = Input.acceleration.x;
		refY = Input.acceleration.y;
	}
	
	public bool IsActive()
	{
		return m_bActive;
	}
	
	public void SetActive(bool bActive)
	{
		m_bActive = bActive;
	}
	
	private bool isGyro()
	{
		return Input.gyro.enabled && m_bGyroActive;
	}
	
	public void SetGyroActive(bool bActive)
	{
		m_bGyroActive = bActive;
	}
	
	public bool IsGyroActive()
	{
		return m_bGyroActive;
	}
	
	public void StopFingering()
	{
		isFingering = false;
	}
	
	// Update is called once per frame
	void Update () {
		
		// m_bActive starts false, so the object stays still until SetActive(true).
		if (!m_bActive) return;

		if (!isFingering && !isExtro && isGyro())
		{
			updateGyro();		
		}
		// The order matters: the pointer may override the gyro position, the clamp then bounds
		// whichever was set, and LookAt uses the clamped position.
		updateFinger();
		constraintTransform();
		transform.LookAt(target);
	}
	
	// Le Look At ne fonctionne pas s'il regarde vers le ciel, direction Y
	// Pour palier à ce soucis, on le contraint en Y
	private void constraintTransform()
	{
		// Components 0 and 1 bound x below and above initPosition, 2 and 3 bound y, and z is
		// pinned. With the default 5s and a start of (0,0,-10), x and y stay between -5 and 5.
		transform.localPosition = new Vector3(Mathf.Min(transform.localPosition.x, initPosition.x + arrayContraint[1]), Mathf.Min(transform.localPosition.y, initPosition.y + arrayContraint[3]), initPosition.z);
		transform.localPosition = new Vector3(Mathf.Max(transform.localPosition.x, initPosition.x - arrayContraint[0]), Mathf.Max(transform.localPosition.y, initPosition.y - arrayContraint[2]), initPosition.z);
	} 
	
	/// <summary>
	/// Mise à jour des positions grâce au gyroscope.
	/// </summary>
	void updateGyro()
	{
		transform.localPosition = getGyroVector();
	}
	
	Vector3 getGyroVector()
	{
		if (!isFingering && !isExtro)
		{
			// Rates under 0.1 in magnitude are ignored. Rotation about y moves x and rotation
			// about x moves y: a y rate of 0.5 with sensitivity 1 adds 0.1 to x this frame.
			if (Mathf.Abs(Input.gyro.rotationRate.y) > 0.1f)
			{
				deltaY = Input.gyro.rotationRate.y * 0.2f * iSensitivity;
			}
			else
			{
				deltaY = 0;
			}
			
			if (Mathf.Abs(Input.gyro.rotationRate.x) > 0.1f)
			{
				deltaX = Input.gyro.rotationRate.x * 0.2f * iSensitivity;
			}
			else
			{
				deltaX = 0;
			}
			
			return new Vector3(transform.localPosition.x + deltaY, transform.localPosition.y + deltaX, initPosition.z);
			}
		return initPosition;
	}
	
	/// <summary>
	/// Gets The BaseVector.
	/// </summary>
	/// <returns>
	/// The BaseVector.
	/// </returns>
	Vector3 getBaseVector()
	{
		return initPosition;
	}
	
	/// <summary>
	/// Met à jour les paramétres lié au touché.
	/// </summary>
	void updateFinger()
	{
		if (Input.GetMouseButtonUp(0))
		{
			initMousePosition = Vector3.zero;
			isFingering = false;
			
			// A tap without a drag returns at once, leaving the position where it is and starting
			// no glide.
			if (hasMoved)
			{
				isExtro = true;
				tBeginExtro = Time.time;
				endPosition = transform.localPosition;
				isGyroMoved = false;
			}
			else
				return;
		}
		
		if (isExtro)
		{
			// t runs from 0 to 1 over tExtro seconds, blending from the release position back to
			// initPosition.
			float t = (Time.time - tBeginExtro) / tExtro;
			if (t > 1.0f)
			{
				isExtro = false;
				isFingering = false;
				return;
			}
			
			transform.localPosition = Vector3.Lerp(endPosition, getBaseVector(), t);
		}
		
		if (Input.GetMouseButton(0) && isFingering && !isExtro)
		{
			// Offsets are measured from the press point, scaled by 1/100 and opposite to the
			// pointer: dragging 50 pixels right gives X = -0.5. Moves of 10 pixels or less on both
			// axes are ignored.
			float X = (initMousePosition.x - Input.mousePosition.x) / mRatio;
			float Y = (initMousePosition.y - Input.mousePosition.y) / mRatio;
			if (X > 0.1f || Y > 0.1f || X < -0.1f || Y < -0.1f)
			{
				isGyroMoved = true;
				hasMoved = true;
				transform.localPosition = new Vector3(X + initPositionFinger.x, Y + initPositionFinger.y, initPositionFinger.z);
			}
		}
		
		// The press is handled last, so the drag takes effect from the next frame; a press also
		// cancels any glide in progress.
		if (Input.GetMouseButtonDown(0))
		{
			isFingering = true;
			isExtro = false;
			hasMoved = false;
			initPositionFinger = transform.localPosition;
			initMousePosition = Input.mousePosition;
			isGyroMoved = false;
		}
	}
}
