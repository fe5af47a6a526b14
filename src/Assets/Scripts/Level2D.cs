/*
 * Builds the level as a UI grid: old children are cleared, then one cell object is created per
 * grid cell, with background, foreground and monster images stacked inside it. Each monster is
 * also registered in the per-color lists that Level uses for movement. During global generation
 * only the logical monsters are created, and undo is left alone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Level2D : Level
{
	public Sprite[] textures;
	public Sprite monsterSprite;
	public Material coloredMat;

	public GridLayoutGroup grid {
		get {
			return GetComponent<GridLayoutGroup> ();
		}
	}

	public override void createLevel ()
	{
		if (!LevelGenerator.GLOBALGENERATION)
			undo.reset ();

		levelText.text = "LEVEL " + (levelData == null ? "??" : levelData.index.ToString ());

		// Restarts the move counter along with the fresh monster lists and cache for the new
		// level.
		moveKey = 0;

		roots = new GameObject[level.sx, level.sy];

		monsters = new List<Monster>[maxColor];

		cache_monsters = new Monster[level.sx, level.sy];

		for (int i = 0; i < maxColor; i++) {
			monsters [i] = new List<Monster> ();
		}
		int childs = transform.childCount;
		// Destroy is deferred, so in play mode the child indices stay valid and child i can be
		// used; DestroyImmediate removes the child at once, so edit mode always takes child 0.
		for (int i = 0; i < childs; i++) {
			if (Application.isPlaying)
				Destroy (transform.GetChild (i).gameObject);
			else
				DestroyImmediate (transform.GetChild (0).gameObject);
		}

		// The panel's anchored share of the canvas in pixels is split across the grid, and the
		// smaller side is used so cells stay square. For example, a 5x4 level on a full 1000x600
		// canvas gives 200 by 150, so cells are 150.
		Vector2 fraction = new Vector2 (1.0f / level.sx, 1.0f / level.sy);
		Vector2 space = GetComponent<RectTransform> ().anchorMax - GetComponent<RectTransform> ().anchorMin;
		Vector2 size = Vector2.Scale (fraction, Vector2.Scale (space, new Vector2 (GetComponentInParent<Canvas> ().pixelRect.width, GetComponentInParent<Canvas> ().pixelRect.height)));
		grid.cellSize = Vector2.one * Mathf.Min (size.x, size.y);
		grid.constraintCount = level.sy;
		for (int y = 0; y < level.sy; y++) {
			for (int x = 0; x < level.sx; x++) {

				GameObject root = new GameObject ("background " + x + "," + y, typeof(RectTransform));
				root.transform.SetParent (transform);

				roots [x, y] = root;

				// Both background and foreground values are used as indexes into the same textures
				// array, so their enum values must line up with the sprite order.
				if (level [x, y].bg != BG.vide) {
					Image img = root.AddComponent<Image> ();
					img.sprite = textures [(int)level [x, y].bg];
				}

				if (level [x, y].fg != FG.vide) {
					GameObject fg = new GameObject ("forground " + x + "," + y, typeof(RectTransform));
					Image img = fg.AddComponent<Image> ();
					fg.transform.SetParent (root.transform);
					img.sprite = textures [(int)level [x, y].fg];
					RectTransform f = fg.GetComponent<RectTransform> ();
					f.anchorMin = Vector2.zero;
					f.anchorMax = Vector2.one;
					f.sizeDelta = Vector2.zero;

					img.color = colors [level [x, y].color];
					tourne (f, level [x, y].sens);

					img.material = coloredMat;
				}


				// The logical monster is always created so movement works during generation; the
				// image, button and Monster2D link are only added outside generation.
				if (level [x, y].monster) {
					Monster m = new Monster (this, x, y);
					m.sens = level [x, y].sens;
					m.color = level [x, y].color;
					monsters [level [x, y].color].Add (m);
					if (!LevelGenerator.GLOBALGENERATION) {
						GameObject monster = new GameObject ("monster " + x + "," + y, typeof(RectTransform));
						Image img2 = monster.AddComponent<Image> ();
						monster.transform.SetParent (root.transform);
						img2.sprite = monsterSprite;
						RectTransform f = monster.GetComponent<RectTransform> ();
						f.anchorMin = Vector2.zero;
						f.anchorMax = Vector2.one;
						f.sizeDelta = Vector2.zero;
						img2.color = colors [level [x, y].color];
						tourne (f, level [x, y].sens);
						img2.material = coloredMat;


						Button b = monster.AddComponent<Button> ();
						// The color is copied per monster so each button moves its own color
						// group.
						int c = level [x, y].color;
						b.onClick.AddListener (() => {
							colorClicked (c);
						});

						Monster2D m2d = monster.AddComponent<Monster2D> ();
						m2d.monster = m;
					}
				}

			}
		}
		if (!LevelGenerator.GLOBALGENERATION)
			undo.goCheckMonsters ();
	}
}
