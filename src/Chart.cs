using UnityEngine;
using System.Globalization;

/// <summary>
/// The notes of one song for GameController. A chart is plain text: the title line, the end-time
/// line, then one note a line as "time duration lane" (seconds, invariant culture). Type 0 reads
/// the bundled chart; other types read the file menuMus saves for the mode.
/// </summary>
public class Chart : MonoBehaviour {

	private string titulo = string.Empty;
	private float fim;
	private float[,] notas = new float[0, 3];
	private bool carregado;

	public void Load (int song, string mode, int type) {
		string texto;
		if (type == 0) {
			texto = (Resources.Load ("chart-" + song) as TextAsset).text;
		} else {
			texto = FileHelper.ReadAllText (Application.persistentDataPath + ResourceStringProvider.LookupString(15803) + Codec.StringToMD5Hash (ResourceStringProvider.LookupString(15944) + song + mode) + ResourceStringProvider.LookupString(15780));
		}
		string[] linhas = texto.Replace ("\r", string.Empty).Trim ().Split ('\n');
		titulo = linhas [0].Trim ();
		fim = float.Parse (linhas [1], CultureInfo.InvariantCulture);
		notas = new float[linhas.Length - 2, 3];
		for (int i = 2; i < linhas.Length; i++) {
			string[] campos = linhas [i].Split (new char[] {' ', '\t'}, System.StringSplitOptions.RemoveEmptyEntries);
			for (int c = 0; c < 3; c++) {
				notas [i - 2, c] = float.Parse (campos [c], CultureInfo.InvariantCulture);
			}
		}
		carregado = true;
	}

	public bool IsLoaded () {
		return carregado;
	}

	public int NoteCount () {
		return notas.GetLength (0);
	}

	/// <summary>
	/// Field 0 is the note's time, 1 its trail's duration (0 for none), 2 its lane.
	/// </summary>
	public float GetNote (int i, int campo) {
		return notas [i, campo];
	}

	public float GetEndTime () {
		return fim;
	}

	public string GetTitle () {
		return titulo;
	}
}
