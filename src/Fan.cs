/*
 * Animates one fan sprite. Awake picks one of 18 fan animation states at random and sets draw
 * order from height, and FixedUpdate starts an ovation roughly every five seconds. MoneyUp credits
 * the fan's income to GameInfo and spawns a floating money label. If isFirst is set before Start,
 * a scene help marker is kept below the fan until any trigger contact destroys it.
 */
using UnityEngine;

public class Fan : MonoBehaviour
{
    public bool isFirst { get; set; }
    private Animator Animator;
    private int[] Fans;
    public MoneyAnimation PrefabMoneyGrowth;
    public GameInfo GameInfo;

    public int Cell { get; set; }

    int Direction = Animator.StringToHash("Direction");

    private int currentFan;
    public int CurrentFan
    {
        get
        {
            return currentFan;
        }
        set
        {
            currentFan = value;
            Animator.SetFloat(Direction, 0);
            Animator.Play(Fans[CurrentFan], 0, 0);
        }
    }

    private void Awake()
    {
        // Searching starts at the parent, so a GameInfo must be on the parent or one of its
        // ancestors.
        GameInfo = transform.parent.GetComponentInParent<GameInfo>();
        Animator = GetComponent<Animator>();
        Fans = new int[18];
        for (int i = 0; i < Fans.Length; i++)
        {
            Fans[i] = Animator.StringToHash($"fan_{i}");
        }

        CurrentFan = Mathf.FloorToInt(Utils.SimpleMath.GetRandomNumber(0, Fans.Length));

        // Lower fans draw in front: y = -2.5 gives order 250, y = 1 gives -100.
        GetComponent<SpriteRenderer>().sortingOrder = (int)(transform.position.y * 100 * (-1));
    }

    private void Start()
    {
        if (isFirst)
        {
            var go = GameObject.Find("HelpFans");
            if (go != null)
            {
                Help = go.transform;
            }
        }
    }

    private Transform Help;

    private bool isOvation;
    public void Ovation()
    {
        // isOvation blocks restarting until AnimationComplete clears it and replays the same state
        // with Direction 0.
        if (isOvation)
            return;
            
        isOvation = true;
        Animator.SetFloat(Direction, 1);
        Animator.Play(Fans[CurrentFan], 0, 0);
    }

    void AnimationComplete()
    {
        isOvation = false;
        Animator.Play(Fans[CurrentFan], 0, 0);
        Animator.SetFloat(Direction, 0);
    }

    private float TimeOvation;


    void MoneyUp()
    {
        GameInfo.MoneyUp(GameInfo.FanaticMoneyGrowth);
        // Parented without keeping world position, then moved onto the fan, so the label appears
        // at the fan but lives under the fan's parent.
        var moneyAnimation = Instantiate(PrefabMoneyGrowth, transform.parent,false);
        moneyAnimation.transform.position = transform.position;
        moneyAnimation.Money = GameInfo.FanaticMoneyGrowth;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
         if (isFirst)
        {
            isFirst = false;
            if (Help != null)
            {
                Destroy(Help.gameObject);
            }
        }
    }

    private void FixedUpdate()
    {
        if (TimeOvation > 5)
        {
            Ovation();
            TimeOvation = 0;
        }
        TimeOvation += Time.fixedDeltaTime;

        if (isFirst)
        {
            if (Help != null)
            {
                Help.position = new Vector3(transform.position.x +.35f, transform.position.y - 1.5f, 0);
            }
        }
    }
}
