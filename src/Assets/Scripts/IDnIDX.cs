 /*
  * Value pair holding an int _id and an int _idx.
  */
 using UnityEngine;
 
 public struct IDnIDX
 {
	 public int _id;
	 public int _idx;
 
	 public IDnIDX(int id, int idx)
	 {
		 _id = id;
		 _idx = idx;
	 }
 }
