/*
 * Drives a 2D camera each frame. Update advances a random shake offset, moves CurrentPos toward
 * the point GetTargetPos picks from the game state, then writes a rounded transform position
 * clamped so the view stays inside the tile map. CurrentPos is the unclamped logical position, and
 * the shake offset is added only when the transform is written, so shaking never changes the path.
 * StartCombat records the start position and time that combat framing interpolates from.
 * FocusPlayer and FocusPosition skip the smoothing and snap at once.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dCamera))]
public class CameraController : MonoBehaviour
{
    public int tileSize = 16;
    public float smoothing = 5f;
    public float shakeFrequency = 10f; // Wave per second

    public tk2dTileMap Map { get; protected set; }
    public tk2dTileMap Map2 { get; protected set; }
    public Vector3 CurrentPos { get; protected set; }
    public tk2dCamera TKCamera { get; protected set; }
    public CameraBlurTween CameraBlur { get; protected set; }
    public static CameraController Instance { get { return GameController.Instance.Camera; } }

    public GameObject CamContainer;

    protected GameObject follow;

    protected bool isShaking;
    protected float shakeStrength;
    protected float shakeRemainingDuration;
    protected float shakeDuration;
    protected float currentShakeAngle;
    protected float currentShakeTravelPercent;
    protected Vector2 lastShakeTarget;
    protected Vector2 currentShakeTarget;
    protected Vector2 currentShakeOffset;

    Vector3 posBeforeCombat;
    float startCombatTime;

    void Start()
    {
        TKCamera = GetComponent<tk2dCamera>();
        CameraBlur = GetComponent<CameraBlurTween>();
        follow = GameObject.FindWithTag("Player");
        // Tile maps are looked up only through AssignMap, so a newly loaded scene's maps are used
        // only once it runs again.
        GameObject.DontDestroyOnLoad(CamContainer);
        AssignMap();
    }

    public void StartCombat()
    {
        posBeforeCombat = CurrentPos;
        startCombatTime = Time.time;
        CameraBlur.StartBlur(1.5f);
    }

    public void AssignMap()
    {
        var mapObj = GameObject.FindWithTag("Tilemap");
        if (mapObj != null)
        {
            Map = mapObj.GetComponent<tk2dTileMap>();
                        
        }
        var map2Obj = GameObject.FindWithTag("Tilemap2");
        if (map2Obj != null)
        {
            Map2 = map2Obj.GetComponent<tk2dTileMap>();
        }
    }

    public void ClearMap()
    {
        // With Map null, Update returns at its first line, so both shaking and following stop
        // until AssignMap finds a map.
        Map = null;
    }

    public void SetPosition(Vector3 pos)
    {
        CurrentPos = pos;
        transform.position = CurrentPos;
    }

    void Update()
    {
        if (Map == null) return;

        // shaking
        if (isShaking)
        {
            shakeRemainingDuration = Mathf.Max(0f, shakeRemainingDuration - Time.deltaTime);
            // Travel runs from 0 to 1 per leg, so a leg lasts 1/shakeFrequency seconds: 0.1 s at
            // 10.
            currentShakeTravelPercent = Mathf.Clamp(currentShakeTravelPercent + Time.deltaTime * shakeFrequency, 0f, 1f);
            currentShakeOffset = Vector2.Lerp(lastShakeTarget, currentShakeTarget, currentShakeTravelPercent);

            if (currentShakeTravelPercent >= 1f)
            {
                // A zero target means StartNewShakeTravel saw the time run out, so reaching it
                // ends the shake with the offset back at zero.
                if (currentShakeTarget == Vector2.zero)
                {
                    isShaking = false;
                }
                else
                {
                    StartNewShakeTravel();
                }
            }
        }

        //position
        if (!GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Cinematic)
            || GameStateManager.Instance.UpdateCameraInCinematic)
        {
            // Position is frozen while preparing a scene change or navigating the camera, and
            // during cinematics unless camera updates are allowed; clamping and shake below still
            // apply.
            if (!GameStateManager.Instance.State.IsState(GameStateManager.GameStates.PreparingChangeScene) && !GameStateManager.Instance.State.IsState(GameStateManager.GameStates.NavigateCamera))
            {
                Vector3 targetPos = GetTargetPos();
                
                // Until the victory screen, the ratio stays 0 for 0.5 s after StartCombat and then
                // rises as a square over one second; at 1 s it is 0.5² = 0.25 of the way.
                if (GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Combat) 
                    && (int)GameController.Instance.Combat.State.CurrentState.ID < (int)CombatController.CombatStates.VictoryScreen)
                {
                    float ratio = Mathf.Pow(Mathf.Clamp(Time.time - startCombatTime - 0.5f, 0, 1f), 2f);
                    CurrentPos = Vector3.Lerp(posBeforeCombat, targetPos, ratio);
                }
                else
                {
                    Vector3 curToDest = targetPos - CurrentPos;
                    Vector3 increment = curToDest * smoothing * Time.deltaTime;
                    // Each axis step is raised to at least one unit so the approach never stalls,
                    // then capped by the remaining gap so it never overshoots. With smoothing 5
                    // and deltaTime 0.02, a gap of 30 moves 3; a gap of 0.5 gives 0.05, is raised
                    // to 1 and capped to 0.5, landing exactly.
                    increment.x = Mathf.Sign(increment.x) * Mathf.Max(1f, Mathf.Abs(increment.x));
                    increment.y = Mathf.Sign(increment.y) * Mathf.Max(1f, Mathf.Abs(increment.y));

                    increment.x = Mathf.Sign(increment.x) * Mathf.Min(Mathf.Abs(curToDest.x), Mathf.Abs(increment.x));
                    increment.y = Mathf.Sign(increment.y) * Mathf.Min(Mathf.Abs(curToDest.y), Mathf.Abs(increment.y));

                    CurrentPos += increment;
                }
               
            }
        }



        var origin = Map.data.tileOrigin;
        Vector3 corner = new Vector3(origin.x + Map.width * tileSize, origin.y + Map.height * tileSize, 0);

        // Visible world size is screen extents divided by zoom, and the centre stays half of that
        // from each map edge. With origin 0, a 40-tile map reaches 640, so a 480-wide view limits
        // x to 240..400.
        var minCamX = TKCamera.ScreenExtents.width * (1/TKCamera.ZoomFactor);
        var minCamY = TKCamera.ScreenExtents.height * (1 / TKCamera.ZoomFactor);
        transform.position = new Vector3(
            (Mathf.Round(Mathf.Clamp(CurrentPos.x + currentShakeOffset.x, origin.x + minCamX / 2, corner.x - minCamX / 2))),
            (Mathf.Round(Mathf.Clamp(CurrentPos.y + currentShakeOffset.y, origin.y + minCamY / 2, corner.y - minCamY / 2))),
            -200f);
    }

    protected Vector3 GetTargetPos()
    {
        Vector3 destination;
        var origin = Map.data.tileOrigin;
        Vector3 corner = new Vector3(origin.x + Map.width * tileSize, origin.y + Map.height * tileSize, 0);

        var minCamX = TKCamera.ScreenExtents.width * (1 / TKCamera.ZoomFactor);
        var minCamY = TKCamera.ScreenExtents.height * (1 / TKCamera.ZoomFactor);

        // During combat or an open combat popup the camera frames the player–enemy midpoint raised
        // by 64, and after the victory screen the combat player position.
        if (GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Combat)
            || GameStateManager.Instance.IsCombatPopupOpen())
        {
            if ((int)GameController.Instance.Combat.State.CurrentState.ID < (int)CombatController.CombatStates.VictoryScreen)
            {
                destination = (PlayerController.Instance.CombatPosition + GameController.Instance.Combat.EnemyPos) / 2 + (Vector3.up * 64);
            }
            else
            {
                destination = GameController.Instance.Combat.PlayerPos;
            }
            
        }
        else if (follow!=null)
        {
            destination = follow.transform.position;
        }
        else
        {
            // With nothing to follow, the target is the current position, so only clamping moves
            // the camera.
            destination = CurrentPos;
        }

        destination = new Vector3(
            Mathf.Clamp(destination.x, origin.x + minCamX / 2, corner.x - minCamX / 2),
            Mathf.Clamp(destination.y, origin.y + minCamY / 2, corner.y - minCamY / 2),
            0);

        return destination;
    }

    public void FocusPlayer()
    {
        CurrentPos = GetTargetPos();
        transform.position = new Vector3(Mathf.Round(CurrentPos.x), Mathf.Round(CurrentPos.y), -200f);
        UIController.Instance.UpdatePosition();
    }

    public void FocusPosition(Vector3 position)
    {
        CurrentPos = position;
        transform.position = new Vector3(Mathf.Round(CurrentPos.x), Mathf.Round(CurrentPos.y), -200f);
        UIController.Instance.UpdatePosition();
    }

    public void StartShake(float shakeStrength, float shakeDuration)
    {
        this.shakeStrength = shakeStrength;
        this.shakeRemainingDuration = shakeDuration;
        this.shakeDuration = shakeDuration;
        isShaking = true;

        StartNewShakeTravel();
    }

    protected void StartNewShakeTravel()
    {
        // Each leg turns the direction by 0.66 to 1.33 half-turns, so successive targets fall
        // roughly on opposite sides, each at distance shakeStrength.
        currentShakeAngle += Random.Range(0.66f, 1.33f) * Mathf.PI;
        lastShakeTarget = currentShakeTarget;

        if (shakeRemainingDuration <= 0f)
        {
            currentShakeTarget = Vector2.zero;
        }
        else
        {
            currentShakeTarget = new Vector2(Mathf.Sin(currentShakeAngle), Mathf.Cos(currentShakeAngle)) * shakeStrength;
        }
        // The new leg starts from lastShakeTarget, where the offset already is, so the motion has
        // no jumps.
        currentShakeTravelPercent = 0f;
    }
}
