using UnityEngine;

/// <summary>
/// Slides the object by AnimateDistance over AnimateTime seconds, starting from where it sat at
/// Awake. It raises DidAnimateOffScreen once, on arrival, and does not start again until Reset.
/// </summary>
public class AnimateOffScreen : MonoBehaviour {

	public delegate void AnimateOffCompleteDelegate();
	public AnimateOffCompleteDelegate DidAnimateOffScreen;
    public Vector3 AnimateDistance = new Vector3(100, 0, 0);
    public float AnimateTime = 100f;
	
	private Vector3 startPos;
	private Vector3 endPos;
	private bool isAnimating = false;
	private bool didArrive = false;
	private float startTime = 0;
	private float time = 0;

	public bool IsAnimating { get { return isAnimating; } }

	void Awake () {
		startPos = this.gameObject.transform.position;
		endPos = startPos + AnimateDistance;
	}
	
	void Update () {
		if (this.isAnimating) {
			time = Time.time - startTime;
			Vector3 newPosition = Vector3.Lerp(startPos, endPos, time / AnimateTime);
			this.gameObject.transform.position = newPosition;
			
			// Lerp clamps t at 1, so once AnimateTime has passed the position equals endPos and
			// the callback fires.
			if (newPosition == endPos) {
				this.isAnimating = false;
				this.didArrive = true;
				if (DidAnimateOffScreen != null) {
					DidAnimateOffScreen();
				}
			}
		}
	}

	public void Animate () {
        Debug.Log("Animate");
		if (this.didArrive) {
			return;
		}
		this.isAnimating = true;
		this.startTime = Time.time;	
	}

    public void Reset()
    {
        Debug.Log("Reset");
        this.isAnimating = false;
        this.didArrive = false;
        this.gameObject.transform.position = this.startPos;
    }
}
