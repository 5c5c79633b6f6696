public class zOrderController : UnityEngine.MonoBehaviour
{
	private UnityEngine.SpriteRenderer sprite;

	// Use this for initialization
	private void Start()
	{
		this.sprite = base.GetComponent<UnityEngine.SpriteRenderer>();
	}

	// Update is called once per frame
	private void Update()
	{
		if (this.sprite)
		{
			int num = UnityEngine.Mathf.RoundToInt(base.transform.position.y * 100f);
			// Negated so lower sprites draw in front.
			this.sprite.sortingOrder = -num;
		}
	}
}
