/*
 * Holds the difficulty list as a ScriptableObject asset. SetSingulr gives each difficulty's
 * Singular list a NONE entry that holds the leftover probability.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MAGIC;
using System.Linq;

namespace DIFF
{

	[CreateAssetMenu(fileName = "Difficulty", menuName = "Masters/Difficulty")]
	public class DifficultyMaster : ScriptableObject {

        public List<Difficulty> Difficultys = new List<Difficulty>();

        /// <summary>
        /// スペルペナルティの合計が100％にならない時はNONEに穴埋め
        /// </summary>
        public void SetSingulr(){

             foreach(var dif in Difficultys){
                  float total=0;
                  foreach(var singlar in dif.Singular){
                      // NONE entries are left out of the sum.
                      if(singlar.eSINGULAR != ESINGULAR.NONE){
                        total+=singlar.Prob;
                      }
                  }

                  // The entry is added only when no NONE entry exists, so repeat calls change
                  // nothing; e.g. probabilities 0.2 and 0.3 give a NONE entry of 0.5 at index 0.
                  if(dif.Singular.Count(s => s.eSINGULAR == ESINGULAR.NONE)==0)
                  {
                      Singular singlarNone = new Singular();
                      singlarNone.eSINGULAR = ESINGULAR.NONE;
                      singlarNone.Prob=1-total;
                      dif.Singular.Insert(0,singlarNone);
                  }
             }
        }

	}
}
