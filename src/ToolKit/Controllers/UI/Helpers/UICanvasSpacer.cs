/*
 * Lays out every BaseWindow under this object in a grid, ten per row.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vexe.Runtime.Types;

namespace ToolKit.Controllers.UI.Helpers
{
	public class UICanvasSpacer : BaseBehaviour
	{
		public Transform CanvasesRoot;

		public List<BaseWindow> Windows = new List<BaseWindow>();

		[iSlider(10, 5000)]
		public int HorizontalSpacing = 1000;

		[iSlider(10, 5000)]
		public int VerticalSpacing = 1000;

		[Show]
		public void SpaceWindows()
		{
			Windows = GetComponentsInChildren<BaseWindow>().ToList();
			Windows.ForEach(delegate(BaseWindow w)
			{
				w.transform.localPosition = Vector3.zero;
			});
			int column = 1;
			int row = 0;
			for (int i = 0; i < Windows.Count; i++)
			{
				// Every tenth window starts a new row: i=10 gives column 1, row 1, placed at
				// (1000, -1000) with the default spacing.
				if (i % 10 == 0 && i != 0)
				{
					column = 1;
					row++;
				}
				// The x term adds the window's current x, which the reset above set to zero.
				Vector3 localPosition = new Vector3((float)(column * HorizontalSpacing) + Windows[i].transform.localPosition.x, row * VerticalSpacing * -1, 0f);
				Windows[i].transform.localPosition = localPosition;
				column++;
			}
		}
	}
}
