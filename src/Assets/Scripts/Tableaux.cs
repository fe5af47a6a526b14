using System;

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
