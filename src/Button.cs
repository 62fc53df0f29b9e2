/*
 * Drives one upgrade button. A click comes from a collider tagged Mouse entering its trigger or
 * from a left-mouse release inside its renderer's bounds; either way it removes the one-time help
 * marker if present and passes the GameObject's name to OnClick. The owner pushes Cost, Level and
 * MoneyEnough, and the setters update the labels and switch between the animated Growth look and
 * the still Default look. From level 100 the button shows MAX and the Default look.
 */
using System;
using UnityEngine;

public class Button : MonoBehaviour
{
    /// <summary>
    /// Hashed once so the Animator float named Speed is set without string lookups; Growth sets it
    /// to 1, Default to 0.
    /// </summary>
    public int AnimatorSpeed = Animator.StringToHash("Speed");
    public ParticleSystem Particles;
    public TMPro.TextMeshProUGUI LevelLabel;
    public TMPro.TextMeshProUGUI PriceLabel;
    public SpriteRenderer StateRenderer;
    public Sprite STATE_GROWTH;
    public Sprite STATE_DEFAULT;
    public SpriteRenderer Growth;

    private Transform Help;

    public Action<string> OnClick;

    public bool isFirst = true;

    private bool isClick;

    private void Start()
    {
        oldScale = StateRenderer.transform.localScale;

    }
    /// <summary>
    /// isClick latches after one click, so a Mouse collider resting on the button fires only once;
    /// OnTriggerExit2D clears it for the next entry.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Mouse" && !isClick)
        {
            if (Help != null && isFirst)
            {
                isFirst = false;
                Destroy(Help.gameObject);
            }
            isClick = true;
            OnClick?.Invoke(name);
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        isClick = false;
    }


    private long cost;
    private long level;

    public long Cost
    {
        get
        {
            return cost;
        }
        set
        {
            if (cost == value)
                return;

            cost = value;
            PriceLabel.text = "$" + Utils.SimpleMath.ConvertLongToString(cost);
        }
    }

    public long Level
    {
        get
        {
            return level;
        }
        set
        {
            if (level == value)
                return;

            level = value;
            LevelLabel.text = "LVL." + level;
            // At 100 or more the price text becomes MAX and the look is forced to Default. Because
            // the setter returns early on an unchanged value, this runs only when the level
            // changes.
            if (level >= 100)
            {
                PriceLabel.text = "MAX";
                State = States.Default;
            }
            else if (level != 1)
            {
                var particle = Instantiate(Particles, transform);
                particle.Play();
                Destroy(particle.gameObject, particle.startLifetime);
            }
        }
    }

    public enum States
    {
        Growth, Default
    }

    private States state;

    public States State
    {
        get
        {
            return state;
        }
        set
        {
            // The switch re-runs even when the state is unchanged, so every MoneyEnough assignment
            // reapplies sprite, animator speed and sorting order.
            state = value;
            switch (state)
            {
                case States.Growth:
                    Growth.sortingOrder = 3005;
                    GetComponent<Animator>().SetFloat(AnimatorSpeed, 1);
                    StateRenderer.sprite = STATE_GROWTH;
                    // Only the button named AthleteButton, while isFirst holds, takes the scene
                    // object HelpButtonAthlete and places it 0.35 right of and 1 above the button.
                    if (name == "AthleteButton")
                    {
                        if (isFirst)
                        {
                            var go = GameObject.Find("HelpButtonAthlete");
                            if (go != null)
                            {
                                Help = go.transform;
                                Help.position = new Vector3(transform.position.x + .35f, transform.position.y + 1, 0);
                            }
                        }
                    }
                    break;
                case States.Default:
                    Growth.sortingOrder = 2999;
                    GetComponent<Animator>().Rebind();
                    GetComponent<Animator>().SetFloat(AnimatorSpeed, 0);
                    StateRenderer.sprite = STATE_DEFAULT;
                    break;
            }
        }
    }

    private bool moneyEnough;

    public bool MoneyEnough
    {
        get
        {
            return moneyEnough;
        }
        set
        {
            moneyEnough = value;
            State = moneyEnough ? States.Growth : States.Default;
        }
    }

    private Vector3 mousePosition;

    private Vector3 newScale = new Vector3(1.3f, 1.6f, 0);
    private Vector3 oldScale;

    private void Update()
    {
        mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (Input.GetMouseButtonUp(0))
        {
            // The world point is tested at z 0 against the renderer bounds, a 2D hit test on the
            // sprite area; unlike the trigger path it does not check isClick.
            if (GetComponent<Renderer>().bounds.Contains(new Vector2(mousePosition.x, mousePosition.y)))
            {
                if (Help != null && isFirst)
                {
                    isFirst = false;
                    Destroy(Help.gameObject);
                }
                isClick = true;
                OnClick?.Invoke(name);
            }
        }
    }
}
