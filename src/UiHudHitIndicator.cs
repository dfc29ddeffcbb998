using UnityEngine;

/// <summary>
/// Damage direction marker that is parented to the main camera and either points across the screen
/// or feeds a decal shader; it is pooled and released by itself.
/// </summary>
public class UiHudHitIndicator : MonoBehaviour
{
    private Canvas mCanvas;

    public Transform target;
    public Vector3 targetPos;

    public bool isWaypoint = true;
    public bool cameraRelative;
    public bool continuous;

    public float staticLifeTime = 5f;
    public float dynamicLifeTime = 1f;
    public Vector3 cameraOffset;
    public string ShaderAlphaVar = "_Rotation";
    public string ShaderRotationVar;
    
    public Renderer renderer;
    public CanvasGroup canvasGroup;

    private Vector3 screenMiddle;
    private RectTransform rect;
    private Transform mTrans;
    private bool initialised;
    private float _lifetime;
    private Camera camera;
    private Transform spectated;

    public void Setup(Vector3 pos)
    {
        // Init parents to the camera only once, since pooled instances are reused.
        if (!initialised) Init();
        target = null;
        spectated = null;
        targetPos = pos;
        _lifetime = staticLifeTime;
    }

    public void Setup(Transform src)
    {
        if (!initialised) Init();
        target = src;
        targetPos = Vector3.zero;
        _lifetime = dynamicLifeTime;
        // Remembers who was spectated at spawn, so switching spectate target or that character
        // dying removes the marker.
        spectated = GAME.instance.SpectatedCharacter.MyTransform;
    }

    public void ResetLifetime()
    {
        // Called on repeated hits from the same source to keep the marker alive.
        _lifetime = dynamicLifeTime;
    }

    private void Init()
    {
        mTrans = transform;
        rect = GetComponent<RectTransform>();
        camera = Camera.main;

        // SetParent can change the local scale, so the original scale is saved and restored.
        Vector3 saveScale = mTrans.localScale;
        mTrans.SetParent(camera.transform);
        mTrans.localPosition = cameraOffset;
        mTrans.localRotation = Quaternion.identity;
        mTrans.localScale = saveScale;

        initialised = true;
    }

	private void LateUpdate()
    {
        // A marker with neither a target transform nor a position counts as empty; a point exactly
        // at world origin is dropped too.
        if (_lifetime <= 0f || ((
            target == null && targetPos == Vector3.zero) 
            || (spectated != null && (GAME.instance.SpectatedCharacter.MyHp <= 0f || spectated != GAME.instance.SpectatedCharacter.MyTransform))))
        {
            // Despawned, cleared and taken out of HudManager's active list, so a later hit from
            // the same source spawns a new marker.
            PoolManager.Despawn(gameObject);
            target = null;
            HudManager.instance.RemoveHitIndicator(this);
            return;
        }
        
        if (renderer)
        {
            // The last second of lifetime fades the shader value from 1 down to 0.
            renderer.material.SetFloat(ShaderAlphaVar, Mathf.Clamp(_lifetime, 0f, 1f));
        }

        _lifetime -= Time.deltaTime;

        if (!isWaypoint)
        {
            //indicator is a static position decal on the ground
            //so translate that position to relative camera space
            Vector3 pointLocal = camera.transform.InverseTransformPoint(
                target == null ? targetPos : target.position);

            // Angle in the camera's XZ plane, turned by 90 degrees so that straight ahead gives 0.
            float angle = Mathf.Atan2(pointLocal.z, pointLocal.x);
            angle -= 90f * Mathf.Deg2Rad;
             
            //send that direction to the decal shader as a (forward pointing) rotation
            SetRotation(angle);
            return;
        }

        // it is a hudspot, not a decal, convert 3d position to onscreen HUD coordinates
        Vector3 pointOnScreen = camera.WorldToScreenPoint(
                target == null ? targetPos : target.position);

        // In front of the camera and inside its pixel rect: the marker is placed at the raw screen
        // point.
        if(isWaypoint && pointOnScreen.z > 0f && pointOnScreen.x > 0f && pointOnScreen.x < camera.pixelWidth
            && pointOnScreen.y > 0f && pointOnScreen.y < camera.pixelHeight)
        {
            // on screen
            float w = rect.sizeDelta.x;
            float h = rect.sizeDelta.y;
            float x = pointOnScreen.x / camera.pixelWidth;
            float y = pointOnScreen.y / camera.pixelHeight;

            mTrans.localPosition = pointOnScreen;

            Debug.Log("onscreen" + x + " ," + y);
        }

        else if(isWaypoint)
        {
            //if the point is behind this camera, invert it to move in the 
            //correct direction around the screen

            if (pointOnScreen.z <= 0f) { 
                
                // Points behind the camera project mirrored, so flipping them makes the marker
                // move toward the right side.
                pointOnScreen *= -1f;
            }


            //subtract the half-widths to get coordinates relative to the 
            //centre of the screen

            Vector3 hw = new Vector3(camera.pixelWidth, camera.pixelHeight, 0) / 2f;
            // Centre-relative: on a 1920x1080 screen hw is (960,540).
            pointOnScreen -= hw;

            //find angle in screen space
            float angle = Mathf.Atan2(pointOnScreen.y, pointOnScreen.x);
            // Turned by 90 degrees so that screen-up gives 0, the frame SetRotation uses.
            angle -= 90f * Mathf.Deg2Rad;

            //determine a point at that angle from the centre
            float cos = Mathf.Cos(angle);
            // Negating sin turns the rotated angle back into a screen direction: x = -sin, y =
            // cos.
            float sin = -Mathf.Sin(angle);

            // This 150 px ring point is overwritten below before it is used.
            pointOnScreen = hw + new Vector3(sin * 150f, cos * 150f, 0);

            //use ratio of values found earlier to calculate m
            float m = cos / sin;    //found y = mx

            // Markers are clamped to a box 90% of the half-size, e.g. 864x486 px from centre.
            Vector3 screenBounds = hw * 0.9f;

            //place the point on the top or bottom edge of the bounds
            if (cos > 0)
            {
                // Puts the point on the top or bottom edge along the line y = m x.
                pointOnScreen = new Vector3(screenBounds.y / m, screenBounds.y, 0);
            }
            else
            {
                pointOnScreen = new Vector3(-screenBounds.y / m, -screenBounds.y, 0);
            }

            //check to see if we accidentally put the spot outside the box
            if (pointOnScreen.x > screenBounds.x) //// off the right side
            {
                // If the top or bottom point lands past a side, it is put on that side edge
                // instead.
                pointOnScreen = new Vector3(screenBounds.x, screenBounds.x * m, 0);
            }
            else if (pointOnScreen.x < -screenBounds.x) //off the left side
            {
                pointOnScreen = new Vector3(-screenBounds.x, -screenBounds.x * m, 0);
            }


            if (isWaypoint)
            {
                //Display the spot on the HUD (offscreen)
                mTrans.localPosition = pointOnScreen;
            }

            //set the rotation to point at the hitspot as if it were onscreen
            //because we dont want the spot to spin over the image when it is offscreen
            //that looks bad
            SetRotation(angle);
        }
    }

    public void Show()
    {
        if (renderer)
        {
            renderer.enabled = true;
        }
        else
        {
            canvasGroup.alpha = 1f;
        }
    }

    public void Hide()
    {
        if (renderer)
        {
            renderer.enabled = false;
        }
        else
        {
            canvasGroup.alpha = 0f;
        }
    }

    // Convert angle to Quaternion rotation
    private void SetRotation(float angle)
    {
        // With no shader rotation name the transform turns; otherwise the angle goes to the
        // material in degrees, which needs a renderer.
        if (ShaderRotationVar == string.Empty)
        {
            mTrans.localRotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);
        }
        else
        {
            // uses hud indicator shader, send as rotation
            renderer.material.SetFloat(ShaderRotationVar, angle * Mathf.Rad2Deg);
        }
    }
}
