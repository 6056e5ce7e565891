/*
 * Holds the cost tables for each buildable type, rebuilds saved buildings from player prefs on
 * wake, and keeps a live list of BuildController instances with their ids. Each building's state
 * is stored under the keys "build_<id>_type", "_positionX/Y/Z" and "_level". AddBuild writes those
 * keys the first time an id is seen, removeBuild deletes them, and Awake reads them back to
 * instantiate templates. After every add or remove, checkNumberOfBuilds recounts campfires and
 * wells into the public counters. getBuild maps a type name to its Build definition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildsManager : MonoBehaviour 
{
	public Build Well;
	public Build Campfire;
	public Build Bridge;
	public Build Altar;
	public Build House;
	public Build Field;

	/// <summary>
	/// Only Campfire and Well builds are counted, and checkNumberOfBuilds recounts them after each
	/// add or remove.
	/// </summary>
	public int num_Firecamp;
	public int num_Well;

	List<BuildController> builds=new List<BuildController>();
	List<int> builds_id=new List<int>();
	void Awake()
	{
		// Each Build gets one material list per level, each entry a name and a number, plus one
		// int per level, matching the level count passed in: Campfire has 2 lists, 2 ints and
		// count 2.
		List<Mat>[] materials=new List<Mat>[2]; 
		materials[0]=new List<Mat>();
		materials[0].Add(new Mat("Stone",5));
		materials[1]=new List<Mat>();
		materials[1].Add(new Mat("Stone",10));
		Campfire=new Build("Campfire",2,materials,new int[]{50,200});
		List<Mat>[] materialsWell=new List<Mat>[3]; 
		materialsWell[0]=new List<Mat>();
		materialsWell[0].Add(new Mat("Wood",10));
		materialsWell[0].Add(new Mat("Stone",10));
	
		materialsWell[1]=new List<Mat>();
		materialsWell[1].Add(new Mat("Wood",20));
		materialsWell[1].Add(new Mat("Stone",20));
		materialsWell[1].Add(new Mat("Metal",5));

		materialsWell[2]=new List<Mat>();
		materialsWell[2].Add(new Mat("Wood",50));
		materialsWell[2].Add(new Mat("Stone",50));
		materialsWell[2].Add(new Mat("Metal",15));
		Well=new Build("Well",3,materialsWell,new int[]{100,200,400});

		List<Mat>[] materialsBridge=new List<Mat>[1]; 
		materialsBridge[0]=new List<Mat>();
		materialsBridge[0].Add(new Mat("Wood",25));
		materialsBridge[0].Add(new Mat("Metal",10));
		Bridge=new Build("Bridge",1,materialsBridge,new int[]{150});

		List<Mat>[] materialsAltar=new List<Mat>[3]; 
		materialsAltar[0]=new List<Mat>();
		materialsAltar[0].Add(new Mat("Metal",20));
		materialsAltar[0].Add(new Mat("Stone",20));
		materialsAltar[1]=new List<Mat>();
		materialsAltar[1].Add(new Mat("Metal",50));
		materialsAltar[1].Add(new Mat("Stone",50));
		materialsAltar[1].Add(new Mat("Crystal",50));
		materialsAltar[2]=new List<Mat>();
		materialsAltar[2].Add(new Mat("Silver",20));
		materialsAltar[2].Add(new Mat("Stone",100));
		materialsAltar[2].Add(new Mat("Crystal",100));
		Altar=new Build("Altar",3,materialsAltar,new int[]{200,500,1000});

		List<Mat>[] materialsHouse=new List<Mat>[4]; 
		materialsHouse[0]=new List<Mat>();
		materialsHouse[0].Add(new Mat("Wood",20));
		materialsHouse[1]=new List<Mat>();
		materialsHouse[1].Add(new Mat("Wood",20));
		materialsHouse[1].Add(new Mat("Stone",10));
		materialsHouse[2]=new List<Mat>();
		materialsHouse[2].Add(new Mat("Wood",50));
		materialsHouse[2].Add(new Mat("Stone",50));
		materialsHouse[2].Add(new Mat("Metal",5));
		materialsHouse[3]=new List<Mat>();
		materialsHouse[3].Add(new Mat("Wood",100));
		materialsHouse[3].Add(new Mat("Stone",100));
		materialsHouse[3].Add(new Mat("Metal",30));
		House=new Build("House",4,materialsHouse,new int[]{100,500,1000,4000});


		List<Mat>[] materialsField=new List<Mat>[4]; 
		materialsField[0]=new List<Mat>();
		materialsField[0].Add(new Mat("Wood",10));
		materialsField[1]=new List<Mat>();
		materialsField[1].Add(new Mat("Wood",20));
		materialsField[2]=new List<Mat>();
		materialsField[2].Add(new Mat("Wood",40));
		materialsField[3]=new List<Mat>();
		materialsField[3].Add(new Mat("Wood",50));
		materialsField[3].Add(new Mat("Metal",5));
		Field=new Build("Field",4,materialsField,new int[]{50,100,200,500});
	

		// Only ids from 5 up to MAX_NUMBER_BUILDS - 1 are restored here, and the saved type name
		// picks the template.
		for (int i = 5; i<Params.MAX_NUMBER_BUILDS; i++) {		
			if(AppPlayerPrefs.getValue("build_"+i+"_type",AppPlayerPrefs.PARAM_TYPE.STRING)!=string.Empty){ 
				GameObject build=Instantiate(TemplatesActivity.getInstance().getTemplateGObyName(AppPlayerPrefs.getValue("build_"+i+"_type",AppPlayerPrefs.PARAM_TYPE.STRING)));
				build.transform.SetParent(this.transform);
				build.transform.localPosition=new Vector3(float.Parse(AppPlayerPrefs.getValue("build_"+i+"_positionX",AppPlayerPrefs.PARAM_TYPE.FLOAT)),
														  float.Parse(AppPlayerPrefs.getValue("build_"+i+"_positionY",AppPlayerPrefs.PARAM_TYPE.FLOAT)),
														  float.Parse(AppPlayerPrefs.getValue("build_"+i+"_positionZ",AppPlayerPrefs.PARAM_TYPE.FLOAT)));
				// The saved position becomes a direction from the world origin, and the build's up
				// axis is aligned with it. The build is then placed at PLANET_RADIUS times the
				// parent's x scale along that direction, so a radius of 10 and a scale of 2 put it
				// 20 units out.
				Vector3 normal=build.transform.position.normalized;
				build.transform.up=normal;
				build.transform.position=normal*Params.PLANET_RADIUS*this.transform.parent.localScale.x;
				// A later AddBuild with this controller keeps this id, since getFreeId only runs
				// for -1.
				build.GetComponent<BuildController>().id_build=i;
				build.GetComponent<BuildController>().build_level=Int32.Parse(AppPlayerPrefs.getValue("build_"+i+"_level",AppPlayerPrefs.PARAM_TYPE.INT));
			}
		}
	}

	void Start () 
	{

	}


	public int getNumTotalBuilds(){
		return num_Firecamp+num_Well;
	}

	/// <summary>
	/// Existing keys are left alone, so only a build whose id has no stored type gets its position
	/// and level "1" written, and a new Well refills its buckets.
	/// </summary>
	public void AddBuild(BuildController build){
		if(build.id_build==-1) build.id_build=getFreeId();
		builds_id.Add(build.id_build);
		builds.Add(build);
		if(AppPlayerPrefs.getValue("build_"+build.id_build+"_type",AppPlayerPrefs.PARAM_TYPE.STRING)==string.Empty){ 
			AppPlayerPrefs.recordValue("build_"+build.id_build+"_type",build.build_type,AppPlayerPrefs.PARAM_TYPE.STRING); 
			AppPlayerPrefs.recordValue("build_"+build.id_build+"_positionX",build.transform.localPosition.x.ToString(),AppPlayerPrefs.PARAM_TYPE.FLOAT); 
			AppPlayerPrefs.recordValue("build_"+build.id_build+"_positionY",build.transform.localPosition.y.ToString(),AppPlayerPrefs.PARAM_TYPE.FLOAT); 
			AppPlayerPrefs.recordValue("build_"+build.id_build+"_positionZ",build.transform.localPosition.z.ToString(),AppPlayerPrefs.PARAM_TYPE.FLOAT); 
			AppPlayerPrefs.recordValue("build_"+build.id_build+"_level","1",AppPlayerPrefs.PARAM_TYPE.INT); 
			if(build.build_type=="Well") build.GetComponent<WellController>().RestoreWaterBuckets();
		}
		// House and Altar take their level from the fixed ids 0 and 4, while Field reads the saved
		// level of its own id.
		if(build.build_type=="House") build.build_level=Int32.Parse(AppPlayerPrefs.getValue("build_0_level",AppPlayerPrefs.PARAM_TYPE.INT));
		if(build.build_type=="Field") build.build_level=Int32.Parse(AppPlayerPrefs.getValue("build_"+build.id_build+"_level",AppPlayerPrefs.PARAM_TYPE.INT));
		if(build.build_type=="Altar") build.build_level=Int32.Parse(AppPlayerPrefs.getValue("build_4_level",AppPlayerPrefs.PARAM_TYPE.INT));
		checkNumberOfBuilds();
	}

	/// <summary>
	/// Deleting all five keys for the id and removing it from builds_id lets getFreeId hand that id
	/// out again.
	/// </summary>
	public void removeBuild(BuildController build){
		builds_id.Remove(build.id_build);
		AppPlayerPrefs.recordValue("build_"+build.id_build+"_type",String.Empty,AppPlayerPrefs.PARAM_TYPE.STRING); 
		PlayerPrefs.DeleteKey("build_"+build.id_build+"_type");
		PlayerPrefs.DeleteKey("build_"+build.id_build+"_positionX");
		PlayerPrefs.DeleteKey("build_"+build.id_build+"_positionY");
		PlayerPrefs.DeleteKey("build_"+build.id_build+"_positionZ");
		PlayerPrefs.DeleteKey("build_"+build.id_build+"_level");
		PlayerPrefs.Save();
		Debug.Log("Removed build "+build.id_build);
		builds.Remove(build);
		checkNumberOfBuilds();
	}

	/// <summary>
	/// Returns the lowest unused id, e.g. 2 when 0, 1 and 3 are taken; when all ids below
	/// MAX_NUMBER_BUILDS are taken it returns 0.
	/// </summary>
	int getFreeId(){
		for (int i = 0; i < Params.MAX_NUMBER_BUILDS; i++) 
		{
			if(!builds_id.Contains(i)) return i;
		}
		return 0;
	}

	/// <summary>
	/// Counts from scratch over the whole list and ignores types other than Campfire and Well.
	/// </summary>
	void checkNumberOfBuilds(){
		int num_fires=0;
		int num_wells=0;
		for (int i = 0; i < builds.Count; i++) {
			if(builds[i].build_type=="Campfire") num_fires++;
			else if(builds[i].build_type=="Well") num_wells++;
		}
		num_Firecamp=num_fires;
		num_Well=num_wells;

	}

	/// <summary>
	/// Names must match exactly; any other key returns null.
	/// </summary>
	public Build getBuild(string key)
	{
		if(key=="Campfire"){
			return Campfire;
		}
		else if(key=="Well"){
			return Well;
		}
		else if(key=="Bridge"){
			return Bridge;
		}
		else if(key=="Altar"){
			return Altar;
		}
		else if(key=="House"){
			return House;
		}
		else if(key=="Field"){
			return Field;
		}
		else return null;
	}
}
