/*
 * Runs a pair of on-screen touch sticks driven by EasyTouch events: a touch starting on the left
 * half of the screen claims the move stick, and one on the right half claims the attack stick.
 * OnTouchStart records each stick's finger and start point, OnTouchMove clamps the current point
 * to a small radius around it, and OnTouchEnd releases the stick and, for the attack stick, stores
 * the final offset as a pending shot. Positions are normalized screen coordinates kept in static
 * fields, so gameplay code reads them through the static accessors.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputManager2 : MonoBehaviour
{
    private static InputManager2 inputManager2 = null;
    
    [SerializeField]
    private Image leftThumbImage;
    [SerializeField]
    private Image leftOrigin;

    [SerializeField]
    private Image rightThumbImage;
    [SerializeField]
    private Image rightOrigin;
    [SerializeField]
    private Canvas uiCanvas;
    
    /// <summary>
    /// Finger index that owns each stick, or -1 while that stick is free.
    /// </summary>
    private int moveIndex = -1;
    private int attackIndex = -1;

    private static Vector2 moveStart;
    private static Vector2 curMove;
    private static Vector2 attackStart;
    private static Vector2 curAttack;
    public static Vector2 fireInput;

    private static bool freeze;

    /// <summary>
    /// Returns the component whose Awake ran last, or null before any has run.
    /// </summary>
    public static InputManager2 Instance()
    {
        return inputManager2;
    }
    
    #region MonoBehaviour Methods
    private void OnEnable()
    {
        EasyTouch.On_TouchStart += OnTouchStart;
        EasyTouch.On_Swipe += OnTouchMove;
        EasyTouch.On_TouchUp += OnTouchEnd;
    }

    private void OnDisable()
    {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_Swipe -= OnTouchMove;
        EasyTouch.On_TouchUp -= OnTouchEnd;

        // Also drops any pending shot that Fire has not yet taken.
        fireInput = attackStart = moveStart = curMove = curAttack = Vector2.zero;
    }

    private void OnDestroy()
    {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_Swipe -= OnTouchMove;
        EasyTouch.On_TouchUp -= OnTouchEnd;
    }
    
    // MonoBehaviour 데이터를 초기화해주는 함수
    void Awake()
    {
        inputManager2 = this;
    }
    
    // 게임이 시작되자마자 한번 호출되는 함수
    void Start()
    {
        Reset();
    }
    #endregion

    #region Event Methods
    /// <summary>
    /// Puts both sticks back in their idle pose at fixed canvas positions with half-transparent
    /// thumbs, and frees both finger slots; Start calls it so the layout begins in that pose.
    /// </summary>
    public void Reset()
    {
        fireInput = attackStart = moveStart = curMove = curAttack = Vector2.zero;
        leftThumbImage.transform.position = new Vector3(225, -130, 0);
        leftOrigin.transform.position = new Vector3(160, -130, 0);
        leftThumbImage.color = new Color(1, 1, 1, 0.5f);

        rightThumbImage.transform.position = new Vector3(-225, -130, 0);
        rightOrigin.transform.position = new Vector3(-160, -130, 0);
        rightThumbImage.color = new Color(1, 1, 1, 0.5f);

        moveIndex = -1;
        attackIndex = -1;
    }
    private void OnTouchStart(Gesture g)
    {
        var pos = g.NormalizedPosition();

        // The screen is split at x = 0.5; a left-side touch while the move stick is already held
        // fails both branches and is dropped.
        if (pos.x < 0.5f && moveIndex == -1)
        {
            moveStart = curMove = pos;
            moveIndex = g.fingerIndex;
            leftThumbImage.color = Color.white;
            // The normalized point is scaled by the canvas pixel size back to screen pixels before
            // ScreenToWorldPoint, so the origin image lands under the finger.
            leftOrigin.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(
                new Vector3(moveStart.x * uiCanvas.pixelRect.width, moveStart.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z));

            leftThumbImage.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(
                    new Vector3(curMove.x * uiCanvas.pixelRect.width, curMove.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z));

        } else if(pos.x >= 0.5f && attackIndex == -1)
        {
            attackStart = curAttack = pos;
            attackIndex = g.fingerIndex;
            rightThumbImage.color = Color.white;
            rightOrigin.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(
                new Vector3(attackStart.x * uiCanvas.pixelRect.width, attackStart.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z));

            rightThumbImage.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(
                    new Vector3(curAttack.x * uiCanvas.pixelRect.width, curAttack.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z));
        }
    }

    private void OnTouchMove(Gesture g)
    {
        // Stick radius in normalized units, 0.088. For example, start (0.2, 0.3) and finger (0.4,
        // 0.3) give dist 0.2; the offset (0.2, 0) is scaled by 0.44 to (0.088, 0), so curMove
        // becomes (0.288, 0.3).
        float maxDist = 44.0f / 500.0f;
        var pos = g.NormalizedPosition();
        
        if (g.fingerIndex == moveIndex)
        {
            curMove = pos;
            
            float dist = Vector2.Distance(moveStart, curMove);
            if (dist > maxDist)
            {
                Vector2 dirMove = curMove - moveStart;
                dirMove *= (maxDist / dist);
                curMove = moveStart + dirMove;

            }
            

            leftThumbImage.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(
                    new Vector3(curMove.x * uiCanvas.pixelRect.width, curMove.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z));
        } else if (g.fingerIndex == attackIndex)
        {
            curAttack = pos;

            float dist = Vector2.Distance(attackStart, curAttack);
            if (dist > maxDist)
            {
                Vector2 dirAttack = curAttack - attackStart;
                dirAttack *= (maxDist / dist);
                curAttack = attackStart + dirAttack;

            }

            rightThumbImage.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(
                    new Vector3(curAttack.x * uiCanvas.pixelRect.width, curAttack.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z));
        }
    }


    public void OnTouchEnd(Gesture g)
    {
        if (g.fingerIndex == moveIndex)
        {
            moveIndex = -1;
            moveStart = curMove = Vector2.zero;
            leftThumbImage.transform.position = new Vector3(225, -130, 0);
            leftOrigin.transform.position = new Vector3(160, -130, 0);
            leftThumbImage.color = new Color(1, 1, 1, 0.5f);
        }
        else if(g.fingerIndex == attackIndex)
        {
            attackIndex = -1;
            // A release without movement leaves start equal to current, so a tap sets no shot;
            // otherwise the clamped offset, at most 0.088 long, waits in fireInput until Fire
            // reads it.
            if (attackStart != curAttack)
            {
                fireInput = curAttack - attackStart;
            }
            attackStart = curAttack = Vector2.zero;
            rightThumbImage.transform.position = new Vector3(-225, -130, 0);
            rightOrigin.transform.position = new Vector3(-160, -130, 0);
            rightThumbImage.color = new Color(1, 1, 1, 0.5f);
        }
    }
    #endregion

    #region My Methods

    /// <summary>
    /// Raw offset, not normalized, so its length grows up to the 0.088 radius; it is zero while the
    /// stick is free, since both points are reset to zero.
    /// </summary>
    public static Vector2 MoveInput()
    {
        return curMove - moveStart;
    }

    /// <summary>
    /// Direction only; normalizing the zero vector yields zero, so an idle stick reports no aim.
    /// </summary>
    public static Vector2 AttackInput()
    {
        return (curAttack - attackStart).normalized;
    }

    /// <summary>
    /// Hands out the pending shot once and clears it, so one release fires once however often
    /// callers poll.
    /// </summary>
    public static Vector2 Fire()
    {
        if (fireInput != Vector2.zero)
        {
            Vector2 tmp = fireInput;
            fireInput = Vector2.zero;
            return tmp;
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Same as MoveInput but zero while frozen; touch state keeps updating underneath, so after
    /// Unfreeze the stick reports its current offset at once.
    /// </summary>
    public static Vector2 MoveInput2()
    {
        return freeze ? Vector2.zero : curMove - moveStart;
    }

    public static Vector2 AttackInput2()
    {
        return freeze ? Vector2.zero : (curAttack - attackStart).normalized;
    }

    public static void Freeze()
    {
        freeze = true;
    }
    

    public static void Unfreeze()
    {
        freeze = false;
    }

    #endregion
}
