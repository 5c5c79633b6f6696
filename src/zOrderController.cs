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

	private int FloatToInt(float f)
	{
		if (f % 1f == 0f)
		{
			return (int)f;
		}
		if (UnityEngine.Mathf.Abs(f) > 100f)
		{
			return UnityEngine.Mathf.RoundToInt(f);
		}
		// Scales by ten until whole or past 100, e.g. 2.5 becomes 25.
		return this.FloatToInt(f * 10f);
	}

	private int TrailZeros(int x, int maxVal)
	{
		if (x == 0 || UnityEngine.Mathf.Abs(x) >= maxVal)
		{
			return x;
		}
		// Pads until magnitude reaches maxVal, e.g. 3 becomes 300; zero stays zero.
		return this.TrailZeros(x * 10, maxVal);
	}
}
