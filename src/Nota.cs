/*
 * Holds public per-note counters and values with no behaviour of its own.
 */
using UnityEngine;

public class Nota : MonoBehaviour
{
	public int qNota;
	public int acertada;
	public int acertRastro;
	public float rastroAnt;
	public int rastroQtd;
}
