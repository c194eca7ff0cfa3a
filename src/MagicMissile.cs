/*
 * A single missile flies from a fixed local start point to a target block along a curve through a
 * random waypoint, then removes the block's tagged pair. Fire stores the target, parents the
 * target marker to the block and starts the flight. Update advances the flight each frame only
 * while the board TimeManager is in play, freeze or plus-time state. In any other state it pushes
 * startTime forward so the flight does not progress. When the flight parameter reaches 1, Bomb
 * asks GameManager to remove the pair and schedules Dispose. A game clear or fail destroys the
 * missile in mid-flight.
 */
using Zenletia.Game;
using Zenletia.Model;
using UnityEngine;

public class MagicMissile : MonoBehaviour
{
    private GameObject missileObject;

    private GameObject effectObject;

    private GameObject targetSprite;

    [HideInInspector]
    public bool isShot = false;

    private Vector3 start;

    private Vector3 end;

    private Vector3 waypoint;

    private Block block; //타겟 블럭

    private float startTime;

    private float duration = 1.0f;

    private bool lastMissileInGroup;

    private TimeManager timeManager;

    /// <summary>
    /// 미사일을 발사한다.
    /// </summary>
    public void Fire(Block target, bool lastMissile)
    {
        // With a null target, the missile stays inactive and isShot stays false, so Update does
        // nothing.
        if (target == null) return;
        block = target;
        lastMissileInGroup = lastMissile;

        GetObjectReference();
        start = new Vector3(0, 30, 0);
        // The block's world position is converted into this missile's local space, then shifted 5
        // units left.
        end = transform.InverseTransformPoint(target.gameObject.transform.position) + new Vector3(-5, 0, 0);
        waypoint = RandomWaypoint(start, end);
        targetSprite.transform.parent = block.gameObject.transform;
        targetSprite.transform.localPosition = Vector3.zero;
        targetSprite.transform.localScale = Vector3.one;
        targetSprite.SetActive(true);
        // This overrides the default of 1.0. Update shrinks the value during flight, so the real
        // flight is shorter than 1.3 seconds.
        duration = 1.3f;
        startTime = Time.time;

        // Update dereferences timeManager as soon as isShot is true, so it must be assigned first.
        timeManager = SingletonGameobject<BoardController>.instance.TimeManager;

        gameObject.SetActive(true);
        isShot = true;

        SoundManager.instance.PlaySound("se_battle_vs");
    }

    /// <summary>
    /// Missile의 오브젝트 레퍼런스를 가져온다.
    /// </summary>
    private void GetObjectReference()
    {
        missileObject = transform.Find("missile").gameObject;
        effectObject = transform.Find("effect").gameObject;
        targetSprite = transform.Find("target").gameObject;

        effectObject.SetActive(false);
    }

    /// <summary>
    /// 타겟 블록을 폭파시킨다.
    /// </summary>
    private void Bomb()
    {
        missileObject.SetActive(false);
        effectObject.SetActive(true);
        Destroy(targetSprite);
        SoundManager.instance.PlaySound("missile_attack");

        if (block.TaggedBlockInPair && block.TaggedBlock != null)
        {
            // The third argument is true while the controller still has queued targets.
            // lastMissileInGroup is passed through unchanged.
            SingletonGameobject<BoardController>.instance.GameManager.RemoveBlocks(
                block,
                block.TaggedBlock,
                !SingletonGameobject<MagicMissileController>.instance.NoRemainMissile,
                false,
                lastMissileInGroup,
                true);
            if (lastMissileInGroup && SingletonGameobject<MagicMissileController>.instance.NoRemainMissile)
            {
                SingletonGameobject<BoardController>.instance.GameManager.EnableTouch();    // 마지막 미사일인 경우에만 터치를 풀어준다.
            }
        }
        else if (block.TaggedBlock == null)
        {
            Debug.LogError("No tagged block");
        }


        // The delay lets the explosion effect play before the object is destroyed.
        this.Invoke("Dispose", 1.3f);
    }

    /// <summary>
    /// 자폭한다.
    /// </summary>
    private void Dispose()
    {
        Destroy(gameObject);
        // The marker is parented to the block rather than the missile, so it is removed
        // explicitly. This also covers the early exit where Bomb never ran.
        Destroy(targetSprite);
    }

    // Update is called once per frame
    private void Update()
    {
        if (!isShot)
        {
            return;
        }

        if (timeManager.IsClear() || timeManager.IsFail())
        {
            Dispose();
            return;
        }

        if (timeManager.IsStop())
        {
            missileObject.transform.Find("tail").gameObject.SetActive(false);
        }
        else
        {
            missileObject.transform.Find("tail").gameObject.SetActive(true);
        }

        // Moving startTime forward by each stopped frame keeps T frozen until time runs again.
        if (!timeManager.IsPlay() && !timeManager.IsFreezed() && !timeManager.IsPlusTime())
        {
            startTime += Time.deltaTime;
            return;
        }

        float t = T;
        // v1 and v2 slide along the two legs of the path. Slerping between them by the same t
        // starts at start and, at t = 1, lands exactly on end.
        Vector3 v1 = Vector3.Lerp(start, waypoint, t);
        Vector3 v2 = Vector3.Lerp(waypoint, end, t);

        transform.localPosition = Vector3.Slerp(v1, v2, t);
        // duration shrinks by a third of each frame's time, so the flight speeds up. Flight ends
        // when elapsed e equals 1.3 − e/3, which is about 0.975 seconds.
        duration -= Time.deltaTime / 3.0f;

        Vector3 dir = v2 - v1;
        // Vector3.Angle has no sign, so the sign comes from the direction's x and y. For example,
        // moving right and up gives a negative z angle, which is a clockwise turn.
        transform.localRotation = Quaternion.Euler(new Vector3(0f,0f, Vector3.Angle(Vector3.up, dir.normalized) * (dir.x <= 0 ? 1 : -1) * (dir.y <= 0 ? -1 : 1)));
        if (t >= 1.0f)
        {
            isShot = false;
            Bomb();
        }
    }

    private float T
    {
        get
        {
            return Mathf.Clamp01((Time.time - startTime) / duration);
        }
    }

    /// <summary>
    /// 경유점을 랜덤의 위치로 설정한다.
    /// </summary>
    private Vector3 RandomWaypoint(Vector3 start, Vector3 end)
    {
        float x = UnityEngine.Random.Range(-150f, 350f);
        // When end.y is at or below 0, Range returns a value between end.y and 0, and Min then
        // always yields end.y.
        float y = Mathf.Min(UnityEngine.Random.Range(0f, end.y), end.y);
        return new Vector3(x, y, 0f);
    }
}
