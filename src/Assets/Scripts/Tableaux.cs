using System;

// Sens d'un monstre ou d'un teleporteur (ordre de Level.sensDx/sensDy)
public enum Sens {
	Left,
	Top,
	Right,
	Bottom
}

// Fond d'une case : vide, sol ou mur
public enum BG {
	vide,
	sol,
	mur
}

// Avant-plan d'une case : 0 est vide (None dans LevelGenerator, vide dans Level2D)
public enum FG {
	None = 0,
	/// <summary>
	/// Same value as None, so both names compare equal and either one means an empty foreground.
	/// </summary>
	vide = 0,
	target = 1,
	TP = 2,
	TPForceDir = 3
}

[Serializable]
public class Brique {
	public FG fg;
	public BG bg;
	public int color;
	public bool monster;
	public Sens sens;
}

[Serializable]
public class TableauBrique:Tableau<Brique> {
	public TableauBrique Copy() {
		TableauBrique tb = new TableauBrique();
		tb.sx = this.sx;
		tb.sy = this.sy;
		tb.content = new Brique[this.content.Length];
		for (int i = 0; i < content.Length; i++) {
			// Each cell gets a new Brique, so editing the copy never touches this grid. A null
			// cell in content throws here.
			tb.content[i] = new Brique();
			tb.content[i].fg = this.content[i].fg;
			tb.content[i].bg = this.content[i].bg;
			tb.content[i].color = this.content[i].color;
			tb.content[i].monster = this.content[i].monster;
			tb.content[i].sens = this.content[i].sens;
		}
		return tb;
	}
}

[Serializable]
public class BriqueBlockEdit {
	// do nothing
}
