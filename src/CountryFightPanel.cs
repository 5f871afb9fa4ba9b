/*
 * Shows a scrollable map of rival cities and up to five event cities, with a scaled-down minimap
 * and a window marking the visible area. Init builds City and SpecialCity wrappers from numbered
 * children of the Map component and registers their buttons with a ControlUITVG, and refreshTvbtn
 * links each button to its up, down, left and right neighbour. Open tops up the save data when
 * there is too little, redraws the cities, relinks navigation and updates the reward-box progress
 * bar. An update hooked to MonoComponent runs every frame: it shows a countdown to midnight, fires
 * the daily reset and adds coin and power to each rival save every cityRefreshMine minutes. New
 * event cities are shown by a coroutine tour that blocks touch input until the view returns to
 * oldCity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using System;

public class CountryFightPanel : GPanelBase
{
	/// <summary>
	/// Viewport size of the map scroll pane, read once in Init; together with mapWidth/mapHeight it
	/// limits every scroll target that getCityVisRect and getSpecialCityVisRect compute.
	/// </summary>
	private float sviewWidth;
	private float sviewHeight;
	private float mapWidth;
	private float mapHeight;
	/// <summary>
	/// Read from city1 and specialcity1 only; every city of the same kind is treated as having this
	/// size when its centre is computed.
	/// </summary>
	private float cityWidth;
	private float cityHeight;
	private float specialcityWidth;
	private float specialcityHeight;

	/// <summary>
	/// Minimap sizes, equal to the map and view sizes divided by mapScaleX and mapScaleY.
	/// </summary>
	private float smallMapWidth;
	private float smallMapHeight;
	private float smallViewWidth;
	private float smallViewHeight;

	private GObject Map;
	private GObject SmallMap;
	private GObject Details;
	private GObject timeLeft;
	private GImage map;
	private ScrollPane scrollui;
	private GProgressBar process;
	private GObject smallMapObj;
	private GObject smallMapViewObj;

	/// <summary>
	/// The components box1 to box3; RefreshBox marks the first countrysave.boxIndex of them as
	/// claimed.
	/// </summary>
	private List<GComponent> boxs = new List<GComponent>();
	/// <summary>
	/// Normal cities first, in tvIndex order, then special cities; Open falls back to element 0
	/// when it needs a city to select.
	/// </summary>
	private List<CityBase> allcitybase = new List<CityBase> ();

	/// <summary>
	/// Receives the per-frame update callback and hosts the tour coroutines; Show(false) stops them
	/// through it.
	/// </summary>
	public MonoComponent mono;

	/// <summary>
	/// tvIndex of the last city confirmed by a second click; Open(true) uses it to select that city
	/// again.
	/// </summary>
	private int oldCityIndex;

	private CityBase oldCity;
	/// <summary>
	/// Scroll origin of the last chosen city. Open resets it to zero, and the zero value makes the
	/// first onchoose skip SetRollSpeed, so the first scroll keeps the current tween time.
	/// </summary>
	private Vector2 oldCityCenterPos;
	private bool isonopen;


	private ControlUITVG control;

	/// <summary>
	/// Set when RandomSpecialCityData stores a new event save; CheckEvent consumes it once to start
	/// the tour.
	/// </summary>
	private bool hasEvent;
	public bool isWatching;

	/// <summary>
	/// Type returned by the previous GetSpecialType call; that call leaves it out, so the same type
	/// cannot be drawn twice in a row.
	/// </summary>
	private int lastSpecialIndex = 0;

	private List<GObject> specialcityobjlist = new List<GObject>();
	private List<SpecialCity> specialcitylist = new List<SpecialCity>();
	private List<GObject> cityobjlist = new List<GObject>();
	private List<City> citylist = new List<City>();
	private List<GObject> pointlist = new List<GObject>();
	/// <summary>
	/// The navigable cities sorted by x and by y, rebuilt in refreshTvbtn; GetMinOneIndex walks
	/// outward from a city's own position in these lists.
	/// </summary>
	private List<CityBase> xposlist = new List<CityBase>();
	private List<CityBase> yposlist = new List<CityBase>();

	/// <summary>
	/// Divisors from map coordinates to minimap coordinates: a city centre at (750, 1050) maps to a
	/// dot at (100, 100).
	/// </summary>
	private float mapScaleX = 7.5f;
	private float mapScaleY = 10.5f;
	/// <summary>
	/// Highest N looked for among the cityN children. It is also the offset for special-city
	/// tvIndex, so specialcity1 gets 16 and normal and special indexes never clash.
	/// </summary>
	private int MaxCityCount = 15;
	/// <summary>
	/// Number of rival slots that RefreshData fills; Open regenerates data while fewer saves than
	/// this exist.
	/// </summary>
	private int OnlineCity = 15;
	/// <summary>
	/// Minutes between the resource accrual passes in update.
	/// </summary>
	public int cityRefreshMine = 10;

	/// <summary>
	/// Reset to MinValue on every Show(true) and set to today when the midnight reset fires, so
	/// that reset runs at most once per day while the panel stays open.
	/// </summary>
	private DateTime lastLoginTime = DateTime.MinValue;


	private static CountryFightPanel _instance;
	/// <summary>
	/// Lazy singleton; the UI itself is only built when Show first finds no component.
	/// </summary>
	public static CountryFightPanel GetInstance()
	{
		if (_instance == null)
		{
			_instance = new CountryFightPanel ();
		}
		return _instance;
	}

	public override void Init(GComponent c)
	{
		base.Init (c);

		// The navigation controller lives on the panel's GameObject, and its back action closes
		// this panel.
		control = c.displayObject.gameObject.AddComponent<ControlUITVG> ();
		control.backAction = Close;


		boxs.Clear ();
		for (int i = 1; i <= 3; i++)
		{
			boxs.Add (gcom.GetChild ("box" + i).asCom);
		}
		process = gcom.GetChild ("process").asProgress;
		Map = c.GetChild ("Map");
		SmallMap = c.GetChild ("SmallMap");
		timeLeft = c.GetChild ("timeLeft");
		smallMapObj = SmallMap.asCom.GetChild ("map");
		smallMapViewObj = SmallMap.asCom.GetChild ("window");

		// The sizes below must be read after the package has laid out the component. For example,
		// a 1500-wide view with mapScaleX 7.5 gives a 200-wide minimap view.
		scrollui = Map.asCom.scrollPane;
		map = Map.asCom.GetChild ("map").asImage;

		sviewWidth = scrollui.viewWidth;
		sviewHeight = scrollui.viewHeight;
		mapWidth = map.actualWidth;
		mapHeight = map.actualHeight;

		smallViewWidth = sviewWidth / mapScaleX;
		smallViewHeight = sviewHeight / mapScaleY;
		smallMapWidth = mapWidth / mapScaleX;
		smallMapHeight = mapHeight / mapScaleY;

		smallMapViewObj.sortingOrder = 200;//set Hight for cover
		// The size is divided by the object's own scale so that, once scaled, it shows at one
		// 2.5th of the minimap. With a 200-wide minimap and scaleX 2, width becomes 40 and
		// displays as 80.
		smallMapViewObj.asImage.width = smallMapWidth / 2.5f / smallMapViewObj.scaleX;
		smallMapViewObj.asImage.height = smallMapHeight / 2.5f / smallMapViewObj.scaleY;

		smallMapObj.asImage.width = smallMapWidth / smallMapObj.scaleX;
		smallMapObj.asImage.height = smallMapHeight / smallMapObj.scaleY;

		List<TVBtnG> listbtn = new List<TVBtnG> ();
		allcitybase.Clear();
		specialcityobjlist.Clear();
		specialcitylist.Clear();
		cityobjlist.Clear ();
		citylist.Clear ();
		pointlist.Clear ();

		// The loop stops at the first missing cityN, so cities must be numbered without gaps from
		// city1; list position i then always holds tvIndex i + 1.
		for (int i = 0; i <MaxCityCount; i++)
		{
			GObject cityobj = Map.asCom.GetChild ("city" + (i + 1));
			if (cityobj != null)
			{
				if(i==0){
					cityWidth=cityobj.actualWidth;
					cityHeight=cityobj.actualHeight;
				}
				GComponent point = UIPackage.CreateObject ("country", "point").asCom;
				SmallMap.asCom.AddChild (point);
				point.name = "point" + (i + 1);
				point.pivotAsAnchor = true;
				point.pivot = new Vector2 (0.5f, 0.5f);

				// Each minimap dot sits at the city centre divided by the map scale; with its
				// pivot at the centre, the dot is centred on that point.
				point.SetPosition (
					(cityobj.asCom.position.x + (cityWidth) / 2) / mapScaleX,
					(cityobj.asCom.position.y + (cityHeight) / 2) / mapScaleY,
					0);
				pointlist.Add (point);

				cityobjlist.Add (cityobj);
				City city = new City ();
				city.Init (cityobj.asCom);
				city.tvIndex = i + 1;

				city.point = point;
				// Map-space centre, used by the neighbour search in refreshTvbtn.
				city.centerpos = new Vector2 ((city.gcom.position.x + cityWidth / 2), (city.gcom.position.y + cityHeight / 2));

				city.visrect = getCityVisRect (city);
				// Runs when the controller selects this button. It sets the tween time from the
				// distance since the last choice, remembers the new origin, scrolls with animation
				// and moves the minimap window to the clamped dot position.
				city.onchoose = () =>
				{
					if(oldCityCenterPos!=Vector2.zero){
						SetRollSpeed (oldCityCenterPos,new Vector2(city.visrect.x,city.visrect.y));
					}
					oldCityCenterPos=new Vector2(city.visrect.x,city.visrect.y);
					scrollui.SetPosX(city.visrect.x, true);
					scrollui.SetPosY(city.visrect.y, true);
					Vector3 vector3=GetPositionClamp(city.point.position.x,city.point.position.y);
					smallMapViewObj.SetPosition(vector3.x, vector3.y, vector3.z);
				};
				// The first click only moves the selection here; a click on the button that is
				// already chosen opens the city and records its tvIndex for Open(true).
				city.onclick=()=>{
					if(control.nowBtn!=city.tvbtn){
						control.ChangeChooseBtn(city.tvbtn);
					}else{
						OnClickCity(city);
						oldCityIndex=city.tvIndex;
					}
				};

				citylist.Add (city);
				allcitybase.Add(city);

				listbtn.Add (city.tvbtn);
			} else
			{
				break;
			}
		}

		// Unlike the normal-city loop, a missing specialcityN is skipped rather than ending the
		// loop.
		for (int i = 0; i <5; i++)
		{
			GObject cityobj = Map.asCom.GetChild ("specialcity" + (i + 1));
			if (cityobj != null)
			{
				if(i==0){
					specialcityWidth=cityobj.actualWidth;
					specialcityHeight=cityobj.actualHeight;
				}

				GComponent point = UIPackage.CreateObject ("country", "point").asCom;
				SmallMap.asCom.AddChild (point);
				point.name = "specialpoint" + (i + 1);
				point.pivotAsAnchor = true;
				point.pivot = new Vector2 (0.5f, 0.5f);

				point.SetPosition (
					(cityobj.asCom.position.x + (specialcityWidth) / 2) / mapScaleX,
					(cityobj.asCom.position.y + (specialcityHeight) / 2) / mapScaleY,
					0);
				pointlist.Add (point);

				specialcityobjlist.Add (cityobj);
				SpecialCity city = new SpecialCity ();
				city.Init (cityobj.asCom);
				city.tvIndex = MaxCityCount+i+1;

				city.point = point;
				city.centerpos = new Vector2 ((city.gcom.position.x + specialcityWidth / 2), (city.gcom.position.y + specialcityHeight / 2));

				city.visrect = getSpecialCityVisRect (city);
				city.onchoose = () =>
				{
					if(oldCityCenterPos!=Vector2.zero){
						SetRollSpeed (oldCityCenterPos,new Vector2(city.visrect.x,city.visrect.y));
					}
					oldCityCenterPos=new Vector2(city.visrect.x,city.visrect.y);
					scrollui.SetPosX(city.visrect.x, true);
					scrollui.SetPosY(city.visrect.y, true);
					Vector3 vector3=GetPositionClamp(city.point.position.x,city.point.position.y);
					smallMapViewObj.SetPosition(vector3.x, vector3.y, vector3.z);
				};
				city.onclick=()=>{
					if(control.nowBtn!=city.tvbtn){
						control.ChangeChooseBtn(city.tvbtn);
					}else{
						OnClickSpecialCity(city);
						oldCityIndex=city.tvIndex;
					}
				};
				specialcitylist.Add (city);
				allcitybase.Add (city);

				listbtn.Add (city.tvbtn);
			}
		}

		// Buttons are registered in list order, normal cities first; their directional links are
		// filled in afterwards by refreshTvbtn.
		control.refreshButtonsTable (listbtn,listbtn.Count,listbtn.Count,0,0,0);

		control.refreshOnlyDoAppointMove (true);



		// An existing MonoComponent is reused, so a repeated Init does not stack a second one.
		mono = this.transform.gameObject.GetComponent<MonoComponent>();
		if (mono == null)
		{
			mono = this.transform.gameObject.AddComponent<MonoComponent>();
		}
		mono.OnUpdate = update;
	}

	/// <summary>
	/// Clamps both points into the scrollable range and sets the scroll tween time to distance /
	/// 300 seconds, kept between 0.5 and 0.8. A 600-pixel move gives 2, clamped to 0.8; a 90-pixel
	/// move gives 0.3, raised to 0.5. The value is returned so coroutines can wait exactly as long
	/// as the tween takes.
	/// </summary>
	private float SetRollSpeed(Vector2 one,Vector2 two){
		Vector2 vone=new Vector2(Mathf.Clamp(one.x,0,scrollui._overlapSize.x),Mathf.Clamp(one.y,0,scrollui._overlapSize.y));
		Vector2 vtwo=new Vector2(Mathf.Clamp(two.x,0,scrollui._overlapSize.x),Mathf.Clamp(two.y,0,scrollui._overlapSize.y));
		float distance=(vone-vtwo).magnitude;
		float time=distance/300;
		scrollui.TWEEN_TIME_GO=Mathf.Clamp(time,0.5f,0.8f);
		return scrollui.TWEEN_TIME_GO;
	}

	/// <summary>
	/// Keeps the minimap window inside x 40 to 160 and y 19 to 83.
	/// </summary>
	private Vector3 GetPositionClamp(float x,float y){
		float yy=Mathf.Clamp(y,19f,83f);
		float xx=Mathf.Clamp(x,40f,160f);
		return new Vector3(xx,yy,0);
	}

	//old参数是 是否打开上次的界面，从征战
	public void Open(bool old=false)
	{
		// Zeroing this makes the first onchoose after opening skip SetRollSpeed. Show(true) builds
		// the UI first when it does not exist.
		oldCityCenterPos=Vector2.zero;
		Show(true);
		isonopen = true;
		// RefreshData only fills empty slots and rerolls broken ones, so calling it on a short
		// list keeps every surviving rival.
		if (GameManager.savedata.countryfightsaves.Count < OnlineCity)
		{
			
			Debug.Log (" creat city");
			RefreshData ();
		}



		// Event cities are generated only once guide entry 9 is nonzero and fewer than three event
		// saves exist.
		if (GameManager.savedata.account.guide [9] >0) {
			if (GameManager.savedata.countryspecialfightsaves.Count < 3) {
				RefreshSpecialCityData ();
			}
		}
	
		// update is called directly so the countdown text and any pending accrual show right away
		// instead of on the next frame.
		update ();
		RefreshUi ();
		refreshTvbtn ();
		RefreshBox ();

		// Reselects the city recorded in oldCityIndex. An event city with bad > 0 falls back to
		// the first city, because refreshTvbtn leaves such cities out of navigation. It scrolls
		// without animation and then runs OpenComplete itself.
		if (old) {
			for(int i=0;i<allcitybase.Count;i++){
				if(allcitybase[i].tvIndex==oldCityIndex){
					if(allcitybase[i].citytype==1 && allcitybase[i].specialfightsave.bad > 0){
						oldCity=allcitybase[0];
					}else{
						oldCity = allcitybase[i];
					}
				}
			}
			scrollui.SetPosX (oldCity.visrect.x, false);
			scrollui.SetPosY (oldCity.visrect.y, false);
			control.ChangeChooseBtn (oldCity.tvbtn);
			OpenComplete ();
		} else {
			oldCity = allcitybase[0];
		}

	}

	/// <summary>
	/// Goes on to CheckBox, which in every branch ends in CheckToNextDay.
	/// </summary>
	public void OpenComplete(){
		CheckBox ();
	}

	/// <summary>
	/// Opens the event fight only when a save exists and bad is 0; otherwise the click does
	/// nothing.
	/// </summary>
	private void OnClickSpecialCity(SpecialCity city)
	{
		if (city.specialfightsave == null) {
			return;
		}
		if (city.specialfightsave.bad == 0) {
			CountrySpecialFightPanel.GetInstance ().Open (city);
		}
	}

	/// <summary>
	/// Opens the detail panel for an unbroken rival. For a broken one (bad nonzero) it shows a
	/// notice built from the rival's AI name.
	/// </summary>
	private void OnClickCity(City city)
	{
		if (city.fightsave == null)
		{
			return;
		}
		if (city.fightsave.bad == 0)
		{
			CountryFightDetailPanel.GetInstance().Open (city);
		}
		else
		{
			NoticePanel.GetInstance().Refresh (city.fightsave.GetAiInfo().name + "的主公府" + "\n" +"已被您掠夺");
		}
	}

	public void deleteSpecial(){
	}



	/// <summary>
	/// Switches the "time" controller to page 1 once guide entry 9 is at least 1.
	/// </summary>
	public void ShowUpdateTime(){
		if (GameManager.savedata.account.guide [9] >= 1) {
			SetControllerState ("time", 1);
		}
	}

	/// <summary>
	/// When savedata.Login() returns true, both event and rival data are regenerated and CheckEvent
	/// runs after the notice closes; otherwise CheckEvent runs at once.
	/// </summary>
	private void CheckToNextDay(){
		ShowUpdateTime ();
		if (GameManager.savedata.Login ()) {
			RefreshSpecialCityData ();
			RefreshCity ();
			NoticePanel.GetInstance().Refresh("争夺已刷新！", false, CheckEvent);
		}else{
			CheckEvent ();
		}

	}

	/// <summary>
	/// Regenerates rival data, and if the panel is visible it redraws and relinks. It then
	/// re-selects the current button so its onchoose runs again, or falls back to the first visible
	/// city that has a save.
	/// </summary>
	public void RefreshCity(){
		Debug.Log ("~~~~~!!!!!!!!!!!!!!!!!!~~~~~~~~~~"+citylist.Count);
		RefreshData ();
		if (transform != null && gcom.visible) {
			RefreshUi ();
			refreshTvbtn ();
			if (control.nowBtn != null && control.nowBtn.gameObject.activeSelf) {
				control.ChangeChooseBtn (control.nowBtn);
			} else {
				for (int i = 0; i < citylist.Count; i++) {
					if (citylist [i].fightsave != null && citylist [i].gcom.visible) {
						control.ChangeChooseBtn (citylist [i].tvbtn);
						break;
					}
				}
			}

		}
	}

	/// <summary>
	/// Runs every frame through mono.OnUpdate and does nothing until guide entry 9 is nonzero.
	/// </summary>
	void update()
	{
		if (GameManager.savedata.account.guide [9] == 0)
			return;
		
		if(isonopen){
			isonopen=false;
		}
		// Time left until one second past the next midnight, shown as H:MM:SS with hours not
		// padded. At 23:59:58 t is 3 seconds and the text is "0:00:03".
		TimeSpan t = DateTime.Today.AddDays(1).AddSeconds(1) - DateTime.Now;
		timeLeft.text = t.Hours + ":" + (t.Minutes < 10 ? "0" : string.Empty)+ t.Minutes + ":" + (t.Seconds < 10 ? "0" : string.Empty) + t.Seconds;
		//Login进游戏时还没到十二点，然后HOME键退出，等到12点时进游戏出现GameManager.savedata.CheckForCountrySaveNeedRefresh()请求后台刷新的bug.
		//lastLoginTime时间不对，保存在手机上也不好
		//bug改成 TimeSpan t.Hours等0
		if (lastLoginTime == DateTime.MinValue || lastLoginTime.DayOfYear != DateTime.Today.DayOfYear) {
			// The reset fires only on a frame where the countdown reads 0:00:00, that is, within
			// the last second before 00:00:01. Storing today then blocks a second run on the same
			// day.
			if (t.Hours == 0 && t.Minutes == 0 && t.Seconds == 0) {
				lastLoginTime = DateTime.Today;
				CheckToNextDay ();
				Debug.Log ("update~~~~~~~~~CheckToNextDay");
			}
		}

		// The first pass only stamps the accrual clock and saves it, so no resources are added on
		// that pass.
		if (GameManager.savedata.countrysave.cityRefreshMineTime == DateTime.MinValue) {
			GameManager.savedata.countrysave.cityRefreshMineTime = DateTime.Now;
			GameManager.savedata.UpdateCountrySave (GameManager.savedata.countrysave);
		} else {
			TimeSpan s1 = DateTime.Now - GameManager.savedata.countrysave.cityRefreshMineTime;
			// With cityRefreshMine at 10, accrual runs at most once every 600 seconds.
			if (s1.TotalSeconds >= cityRefreshMine * 60) {
				GameManager.savedata.countrysave.cityRefreshMineTime = DateTime.Now;
				GameManager.savedata.UpdateCountrySave (GameManager.savedata.countrysave);



				for (int i = 0; i < GameManager.savedata.countryfightsaves.Count; i++) {
					CountryFightSave save = GameManager.savedata.countryfightsaves [i];
					CountryMineInfo info = GameManager.localdata.GetCountryMineInfo (save.lv);
					//金币
					if(save.coinGetTime == DateTime.MinValue){
						save.coinGetTime = DateTime.Now;
					}

					// Only whole minutes are credited, and the leftover seconds are kept by
					// backdating coinGetTime. With 150 s elapsed, t1 = 2 and t2 = 30, so
					// coinGetTime becomes now minus 30 s and add = 120 / 3600 × coinSpeed; the
					// speed is therefore per hour. The result is capped at coinMaxMemory.
					TimeSpan s = DateTime.Now - save.coinGetTime;
					int minute = 60;
					if (s.TotalSeconds > minute) {
						int t1 = (int)s.TotalSeconds / minute;
						int t2 = (int)s.TotalSeconds % minute;
						save.coinGetTime = DateTime.Now.AddSeconds (-t2);
						float add = minute * t1 / 3600f * info.coinSpeed;
						save.coin +=  add;
						if (save.coin > info.coinMaxMemory) {
							save.coin = info.coinMaxMemory;
						}
					}
					//粮草
					if(save.powerGetTime == DateTime.MinValue){
						save.powerGetTime = DateTime.Now;
					}

					// Same whole-minute accrual for power, with its own clock, powerSpeed and cap.
					TimeSpan s2 = DateTime.Now - save.powerGetTime;
					if (s2.TotalSeconds > minute) {
						int t1 = (int)s2.TotalSeconds / minute;
						int t2 = (int)s2.TotalSeconds % minute;
						save.powerGetTime = DateTime.Now.AddSeconds (-t2);
						float add = minute * t1 / 3600f * info.powerSpeed;
						save.power += add;
						if (save.power > info.powerMaxMemory) {
							save.power = info.powerMaxMemory;
						}
					}

					GameManager.savedata.SaveCountryFightSave (save);
				}
				Debug.Log ("刷新资源 ~~"+DateTime.Now);
				// The panel redraws after accrual, and the current button's tvonchoose is invoked
				// again so anything showing the chosen city's values picks up the new amounts.
				if (transform != null) {
					RefreshUi ();
					if (control.nowBtn != null && control.nowBtn.gameObject.activeSelf) {
						control.nowBtn.tvonchoose ();
					}
				}
			}
		}


	}

	/// <summary>
	/// The city at list position i gets the save for city number i + 1, and event city i gets the
	/// save for position i + 1; a null save is passed on as it is.
	/// </summary>
	private void RefreshUi()
	{
		for (int i = 0; i < citylist.Count; i++)
		{
			CountryFightSave save = GameManager.savedata.GetCountryFightSaveByCity(i + 1);// get the right city at index i+1
				citylist[i].Refresh(save);
		}
		for( int i=0;i<specialcitylist.Count;i++){
			CountrySpecialFightSave savespecial=GameManager.savedata.GetCountrySpecialFightByCity(i+1);
				specialcitylist[i].Refresh(savespecial);
		}
	}

	/// <summary>
	/// Updates the broken-city count label, marks the claimed boxes and sets the progress bar
	/// piecewise with a +5 bonus at 5, 10 and 15. For example, 3 gives 16.8, 5 gives 33, 6 gives
	/// 44, 10 gives 69 and 15 gives 105.
	/// </summary>
	private void RefreshBox()
	{
		int baddNum = GetBadNum();
		gcom.GetChild("badNum").text = string.Empty + baddNum;
		for (int i = 0; i < GameManager.savedata.countrysave.boxIndex; i++)
		{
			boxs [i].GetController("c1").selectedIndex = 1;
		}
		if (baddNum <= 5)
		{
			process.value = 5.6f * baddNum + (baddNum == 5 ? 5 : 0);
		}
		else if (baddNum <= 10)
		{
			process.value = 39 + 5 * (baddNum - 5) + (baddNum == 10 ? 5 : 0);
		}
		else
		{
			process.value = 74 + 5.2f * (baddNum - 10) + (baddNum == 15 ? 5 : 0);
		}
	}

	/// <summary>
	/// Scroll origin that centres the city in the view, clamped to 0 through map size minus view
	/// size. With map 3000, view 1500, city x 200 and width 100, x = 200 − 750 + 50 = −500, which
	/// becomes 0.
	/// </summary>
	Rect getSpecialCityVisRect(SpecialCity city){
		float x = city.gcom.position.x - sviewWidth / 2 + specialcityWidth / 2;
		float y = city.gcom.position.y - sviewHeight / 2 + specialcityHeight / 2;
		if (x < 0)
			x = 0;
		if (x > mapWidth - sviewWidth)
			x = mapWidth - sviewWidth;
		if (y < 0)
			y = 0;
		if (y > mapHeight - sviewHeight)
			y = mapHeight - sviewHeight;
		Rect rect = new Rect (x, y, sviewWidth, sviewHeight);
		return rect;
	}

	/// <summary>
	/// Same centring and clamping as getSpecialCityVisRect, using the normal city size.
	/// </summary>
	Rect getCityVisRect(City city)
	{
		float x = city.gcom.position.x - sviewWidth / 2 + cityWidth / 2;
		float y = city.gcom.position.y - sviewHeight / 2 + cityHeight / 2;
		if (x < 0)
			x = 0;
		if (x > mapWidth - sviewWidth)
			x = mapWidth - sviewWidth;
		if (y < 0)
			y = 0;
		if (y > mapHeight - sviewHeight)
			y = mapHeight - sviewHeight;
		Rect rect = new Rect (x, y, sviewWidth, sviewHeight);
		return rect;
	}

	/// <summary>
	/// Walks the sorted list away from selfIndex: Up and Left go toward smaller coordinates, Down
	/// and Right toward larger ones. It returns the first city whose angle off the axis is under
	/// 55°, or -1 if there is none, and stores that angle in radians and its distance on the city
	/// for refreshTvbtn to compare. From (0,0) going Down, a city at (30,100) is 16.7° off and is
	/// accepted; one at (200,100) is 63.4° off and is skipped.
	/// </summary>
	int GetMinOneIndex(Vector2 self,List<CityBase> poslist,int selfIndex,Dir dir){
		int max = 55;
		switch (dir) {
		case Dir.Up:
			for (int i = selfIndex - 1; i >= 0; i--) {
				float angle = Mathf.Atan (Mathf.Abs (self.x - poslist[i].centerpos.x) / Mathf.Abs (self.y - poslist[i].centerpos.y));
				if (angle * Mathf.Rad2Deg < max) {
					poslist [i].tempAngle = angle;
					poslist [i].tempDistance = (self-poslist [i].centerpos).magnitude;
					return i;
				}
			}
			return -1;
		case Dir.Down:
			for (int i = selfIndex + 1; i < poslist.Count; i++) {
				float angle = Mathf.Atan (Mathf.Abs (self.x - poslist[i].centerpos.x) / Mathf.Abs (self.y - poslist[i].centerpos.y));
				if (angle * Mathf.Rad2Deg < max) {
					poslist [i].tempAngle = angle;
					poslist [i].tempDistance = (self-poslist [i].centerpos).magnitude;
					return i;
				}
			}
			return -1;
		case Dir.Left:
			for (int i = selfIndex - 1; i >= 0; i--) {
				float angle = Mathf.Atan (Mathf.Abs (self.y - poslist[i].centerpos.y) / Mathf.Abs (self.x - poslist[i].centerpos.x));
				if (angle * Mathf.Rad2Deg < max) {
					poslist [i].tempAngle = angle;
					poslist [i].tempDistance = (self-poslist [i].centerpos).magnitude;
					return i;
				}
			}
			return -1;
		case Dir.Right:
			for (int i = selfIndex + 1; i < poslist.Count; i++) {
				float angle = Mathf.Atan (Mathf.Abs (self.y - poslist[i].centerpos.y) / Mathf.Abs (self.x - poslist[i].centerpos.x));
				if (angle * Mathf.Rad2Deg < max) {
					poslist [i].tempAngle = angle;
					poslist [i].tempDistance = (self-poslist [i].centerpos).magnitude;
					return i;
				}
			}
			return -1;
		default:
			return -1;
		}
	}

	/// <summary>
	/// Despite their names, xdistance holds the y gap and ydistance the x gap. The result is
	/// distance / cos(angle off axis), which for Down equals distance² / dy, measured from self
	/// along the axis. For self (0,0) and a nearest city at (30,40), distance is 50 and cos is 0.8,
	/// giving y = 62.5; cities past that coordinate are not scanned. Right is capped at 460.
	/// </summary>
	float GetMaxPos_ByMinOne(Vector2 self,Vector2 minOne,Dir dir){
		float xdistance = Mathf.Abs (self.y - minOne.y);
		float ydistance =  Mathf.Abs (self.x - minOne.x);
		float distance = (self - minOne).magnitude;

		float maxdistance = 0;
		float angle = 0;
		if (dir == Dir.Left || dir == Dir.Right) {
			angle = Mathf.Atan (xdistance / ydistance);
		} else {
			angle = Mathf.Atan(ydistance / xdistance)  ;
		}
		maxdistance=(float)(distance/Mathf.Cos(angle));
		switch (dir) {
		case Dir.Up:
			return self.y - maxdistance;
		case Dir.Down:
			return self.y + maxdistance;
		case Dir.Left:
			return self.x - maxdistance;
		case Dir.Right:
			maxdistance=Mathf.Clamp (maxdistance, 0, 460);
			return self.x + maxdistance;
		default:
			return -1;
		}
	}

	/// <summary>
	/// Only rivals with a save and event cities with a save and bad 0 take part. Each gets its
	/// neighbours' btnIndex in AppointUp/Down/Left/RightBtn, or 0 when there is none.
	/// </summary>
	void refreshTvbtn(){
		xposlist.Clear ();
		yposlist.Clear ();

		List<CityBase> listbase = new List<CityBase> ();
		for (int i = 0; i < citylist.Count; i++) {
			if (citylist [i].fightsave != null) {
				listbase.Add (citylist [i]);
				xposlist.Add (citylist [i]);
				yposlist.Add (citylist [i]);
			}
		}
		for (int i = 0; i < specialcitylist.Count; i++) {
			if (specialcitylist [i].specialfightsave != null && specialcitylist[i].specialfightsave.bad==0) {
				listbase.Add (specialcitylist [i]);
				xposlist.Add (specialcitylist [i]);
				yposlist.Add (specialcitylist [i]);
			}
		}

		xposlist.Sort ((CityBase a,CityBase b) => {
			if (a.gcom.position.x > b.gcom.position.x)
				return 1;
			if (a.gcom.position.x < b.gcom.position.x)
				return -1;
			return 0;
		});

		yposlist.Sort ((CityBase a,CityBase b) => {
			if (a.gcom.position.y > b.gcom.position.y)
				return 1;
			if (a.gcom.position.y < b.gcom.position.y)
				return -1;
			return 0;
		});

		float xweight = 1.2f;//矩形x的权限系数
		float yweight = 1.4f;//矩形y的权限系数

		int fov = 20;//敏感角
		int nearAngle = 30;//近的角度
		// The tempAngle and tempDistance fields are scratch values written by GetMinOneIndex and
		// lowered during the scans, so they are only meaningful for the city currently being
		// processed.
		for (int i = 0; i < listbase.Count; i++) {
			CityBase scrip = listbase [i];
			TVBtnG tempTVBtnG = listbase [i].tvbtn;

			CityBase down = null;
			// Down starts from the nearest city in the cone. Only when that city is more than 30°
			// off the axis are farther cities scanned, from two places past self up to maxdownpos.
			// A farther city replaces it when its angle is smaller and its distance is under
			// xweight (1.2) times the first candidate's distance; the smaller angle is written
			// back so each later replacement must beat it.
			int downindex=GetMinOneIndex (scrip.centerpos, yposlist, yposlist.IndexOf (scrip), Dir.Down);
			if (downindex != -1) {
				float maxdownpos = GetMaxPos_ByMinOne (scrip.centerpos, yposlist [downindex].centerpos, Dir.Down);
				down = yposlist [downindex];

				if (down.tempAngle * Mathf.Rad2Deg > nearAngle) {
					for (int j = yposlist.IndexOf (scrip) + 2; j < yposlist.Count; j++) {
						if (yposlist [j].centerpos.y <= maxdownpos) {
							float tempangle1 = Mathf.Atan (Mathf.Abs (scrip.centerpos.x - yposlist [j].centerpos.x) / Mathf.Abs (scrip.centerpos.y - yposlist [j].centerpos.y));
							float tempdistance1 = (scrip.centerpos - yposlist [j].centerpos).magnitude;
							if (tempangle1 < yposlist [downindex].tempAngle && tempdistance1 < xweight * yposlist [downindex].tempDistance) {
								yposlist [downindex].tempAngle = tempangle1;
								down = yposlist [j];
							}
						} else {
							break;
						}
					}
				}
			}
			if (down != null) {
				tempTVBtnG.AppointDownBtn = down.tvbtn.btnIndex;
			} else {
				tempTVBtnG.AppointDownBtn = 0;
			}
			#region 上
			CityBase up = null;
			// Up uses the same replacement rule as Down, but it scans every time, without the 30°
			// gate.
			int upindex = GetMinOneIndex (scrip.centerpos, yposlist, yposlist.IndexOf (scrip), Dir.Up);
			if (upindex != -1) {
				float minuppos = GetMaxPos_ByMinOne (scrip.centerpos, yposlist [upindex].centerpos, Dir.Up);
				up = yposlist [upindex];
				for (int j = yposlist.IndexOf (scrip) - 2; j >= 0; j--) {
					if (yposlist [j].centerpos.y >= minuppos) {
						float tempangle2 = Mathf.Atan (Mathf.Abs (scrip.centerpos.x - yposlist [j].centerpos.x) / Mathf.Abs (scrip.centerpos.y - yposlist [j].centerpos.y));
						float tempdistance2 = (scrip.centerpos - yposlist [j].centerpos).magnitude;
						if (tempangle2 < yposlist [upindex].tempAngle && tempdistance2 < xweight * yposlist [upindex].tempDistance) {
							yposlist [upindex].tempAngle = tempangle2;
							up = yposlist [j];
						}
					} else {
						break;
					}
				}
			}
			if (up != null) {
				tempTVBtnG.AppointUpBtn = up.tvbtn.btnIndex;
			} else {
				tempTVBtnG.AppointUpBtn = 0;
			}
			#endregion
			#region  右
			CityBase right = null;
			// Right scans only when the first candidate is more than 30° off. A city under fov
			// (20°), or with under a quarter of the first candidate's angle, and closer than three
			// times its distance, is taken at once. Otherwise the rule is a smaller angle within
			// yweight (1.4) times the distance.
			int rightindex = GetMinOneIndex (scrip.centerpos, xposlist, xposlist.IndexOf (scrip), Dir.Right);
			if (rightindex != -1) {
				float maxrightpos = GetMaxPos_ByMinOne (scrip.centerpos, xposlist [rightindex].centerpos, Dir.Right);
				right = xposlist [rightindex];

				if (right.tempAngle * Mathf.Rad2Deg > nearAngle) {
					for (int j = xposlist.IndexOf (scrip) + 2; j < xposlist.Count; j++) {
						if (xposlist [j].centerpos.x <= maxrightpos) {
							float tempangle3 = Mathf.Atan (Mathf.Abs (scrip.centerpos.y - xposlist [j].centerpos.y) / Mathf.Abs (scrip.centerpos.x - xposlist [j].centerpos.x));
							float tempdistance3 = (scrip.centerpos - xposlist [j].centerpos).magnitude;
							if (tempangle3 * Mathf.Rad2Deg < fov || tempangle3*4 < xposlist [rightindex].tempAngle) {
								if (tempdistance3 < 3 * xposlist [rightindex].tempDistance) {
									right = xposlist [j];
									break;
								}
							}
							if (xposlist [j].centerpos.x <= maxrightpos && tempangle3 < xposlist [rightindex].tempAngle && tempdistance3 < yweight * xposlist [rightindex].tempDistance) {
								xposlist [rightindex].tempAngle = tempangle3;
								right = xposlist [j];
							}
						} else {
							break;
						}
					}
				}
			}
			if (right != null) {
				tempTVBtnG.AppointRightBtn = right.tvbtn.btnIndex;
			} else {
				tempTVBtnG.AppointRightBtn = 0;
			}
			#endregion
			#region 左
			CityBase left = null;
			// Left scans at most 550 map units left of the city and takes a city at once under the
			// same rule as Right. Otherwise a city qualifies if it lies no farther left than
			// minleftpos or is within yweight times the first candidate's distance, and it must
			// also have a smaller angle; the scan stops at the first accepted city under 30°.
			int leftindex = GetMinOneIndex (scrip.centerpos, xposlist, xposlist.IndexOf (scrip), Dir.Left);
			if (leftindex != -1) {
				float minleftpos = GetMaxPos_ByMinOne (scrip.centerpos, xposlist [leftindex].centerpos, Dir.Left);
				left = xposlist [leftindex];
				if (left.tempAngle * Mathf.Rad2Deg > nearAngle) {
					for (int j = xposlist.IndexOf (scrip) - 2; j >= 0; j--) {
						if (xposlist [j].centerpos.x >= (scrip.centerpos.x - 550)) {
							float tempangle4 = Mathf.Atan (Mathf.Abs (scrip.centerpos.y - xposlist [j].centerpos.y) / Mathf.Abs (scrip.centerpos.x - xposlist [j].centerpos.x));
							float tempdistance4 = (scrip.centerpos - xposlist [j].centerpos).magnitude;
							if (tempangle4 * Mathf.Rad2Deg < fov || tempangle4*4 < xposlist [leftindex].tempAngle) {
								if (tempdistance4 < 3 * xposlist [leftindex].tempDistance) {
									left = xposlist [j];
									break;
								}
							}
							if (xposlist [j].centerpos.x >= minleftpos || tempdistance4 < yweight * xposlist [leftindex].tempDistance) {
								if (tempangle4 < xposlist [leftindex].tempAngle) {
									xposlist [leftindex].tempAngle = tempangle4;
									left = xposlist [j];
									if (tempangle4 * Mathf.Rad2Deg < nearAngle) {
										break;
									}
								}
							}
						} else {
							break;
						}
					}
				}
			}
			if (left != null) {
				tempTVBtnG.AppointLeftBtn = left.tvbtn.btnIndex;
			} else {
				tempTVBtnG.AppointLeftBtn = 0;
			}
			#endregion
		}
	}

	/// <summary>
	/// The target count depends on time since account.logindate: 1, then 2 at 30 minutes, then 3 at
	/// 60. The method returns if that many saves already exist, and the attempts are cut only when
	/// existing plus target would pass 3. At 70 minutes with 2 saves, var becomes 1. Each attempt
	/// succeeds when the 1 to 100 roll is above 50, and the first failed roll ends the loop.
	/// </summary>
	private void RefreshSpecialCityData(){
		hasEvent = false;
		DateTime lastTime = DateTime.Parse (GameManager.savedata.account.logindate);
		int var=1;
		if((DateTime.Now-lastTime).TotalMinutes >= 30){
			var=2;
		}
		if((DateTime.Now-lastTime).TotalMinutes >= 60){
			var=3;
		}
		if(var<=GameManager.savedata.countryspecialfightsaves.Count){
			return;
		}
		if (GameManager.savedata.countryspecialfightsaves.Count + var > 3) {
			var = 3 - GameManager.savedata.countryspecialfightsaves.Count;
		}
		for(int i=0;i<var;i++){
			int chance=UnityEngine.Random.Range(1,101);
			if(chance>50){
				RandomSpecialCityData ();
			}else{
				return;
			}
		}
	}


	private void RandomSpecialCityData(){
		//随机类型
		int thistype=GetSpecialType();
		// Type 1 is limited. Within the first five days since dataInitTime one is allowed. After
		// that, pay ≥ 800 allows 3, ≥ 200 allows 2, ≥ 100 and > 0 allow 1, and pay 0 allows none;
		// the lower pay tiers also allow none once nopayday passes 4 or 2. No save is made once
		// the count of existing type-1 saves reaches the limit.
		if (thistype == 1) {
			int dieday=1;
			TimeSpan diffday = DateTime.Now - GameManager.savedata.countrysave.dataInitTime;
			Debug.Log ("过去第几天了?" + (int)diffday.TotalDays);
			if ((int)diffday.TotalDays > 5) {
				int pay = int.Parse (GameManager.savedata.GetAction ("pay"));
				int nopayday = int.Parse (GameManager.savedata.GetAction ("nopayday"));
				Debug.Log ("没充钱第几天了?" + nopayday);
				if (pay >= 800) {
					dieday = 3;
				} else if (pay >= 200) {
					if (nopayday > 4) {
						return;
					}
					dieday = 2;
				} else if (pay >= 100) {
					if (nopayday > 4) {
						return;
					}
				} else if (pay > 0) {
					if (nopayday > 2) {
						return;
					}
				} else {
					return;
				}
			}
			if (GameManager.savedata.GetSpecialTypeCount (thistype) >= dieday)
				return;
		}
		
		Debug.Log ("刷新出一个特殊事件，type："+thistype);
		// The new save takes id count + 1 and isNew true, which puts it in the next
		// ShowNewSpecialCity tour.
		List<CountrySpecialFightInfo> infolist = GetQualifiedFightInfo (thistype);
		if (infolist.Count > 0) {
			//随机CountrySpecialFightInfo
			int temprandom = UnityEngine.Random.Range (0, infolist.Count);
			CountrySpecialFightInfo info = infolist [temprandom];
			Debug.Log(" thistype:"+thistype+" id:"+info.id +" c:"+GameManager.savedata.countryspecialfightsaves.Count);
			CountrySpecialFightSave newsave = new CountrySpecialFightSave ();
			newsave.id = GameManager.savedata.countryspecialfightsaves.Count + 1;
			newsave.specialid = info.id;
			newsave.specialcityPositionID = GetSpecialcityID(thistype);
			newsave.bad = 0;
			newsave.isNew = true;
			GameManager.savedata.SaveCountrySpecialFightSave (newsave);
			hasEvent=true;
		}else{
			Debug.LogError("找不到合适战斗力("+GameManager.savedata.account.MaxHistoryFightPower+")的类型为" + thistype + "的任务。");
		}
	}

	/// <summary>
	/// Keeps only infos whose diff is lv or lv + 1; with lv 4, diff 4 and 5 survive. The loop goes
	/// backward so RemoveAt does not skip entries.
	/// </summary>
	private List<CountrySpecialFightInfo> GetQualifiedFightInfo(int thistype){
		List<CountrySpecialFightInfo> list = GameManager.localdata.GetCountrySpecialFightInfoByType (thistype);
		int lv = GameManager.savedata.countrysave.lv;
		for (int i = list.Count - 1; i >= 0; i--) {
			if (list [i].diff < lv || list [i].diff > lv+1) {
				list.RemoveAt (i);
			}

		}
		return list;
	}

	/// <summary>
	/// With a pending event it shows a notice and starts the tour when the notice closes; otherwise
	/// it starts the animation of each event city that has a save.
	/// </summary>
	public void CheckEvent(){
		if (hasEvent) {
			hasEvent = false;
			NoticePanel.GetInstance ().Refresh ("出现特殊事件", false, ShowNewSpecialCity);
		} else {

			for (int i = 0; i < specialcitylist.Count; i++) {
				if (specialcitylist [i].specialfightsave != null ) {
					specialcitylist [i].StartAni ();
				}
			}
		}

	}

	/// <summary>
	/// The current button is deselected and touch is blocked until EndWatchCity. The fixed order
	/// visits list positions 3, 0, 1, 2, 4, so this expects all five special city objects to exist.
	/// </summary>
	private void ShowNewSpecialCity(){
		control.nowBtn.ChooseNow (false);
		control.StopReceivingTouch = true;
		List<SpecialCity> watchList = new List<SpecialCity>();
		List<int> newWatchList = new List<int> () { 3,0,1,2,4 };
		for (int i = 0; i < newWatchList.Count; i++) {
			if (specialcitylist[newWatchList[i]].specialfightsave != null && specialcitylist[newWatchList[i]].specialfightsave.isNew) {
				watchList.Add (specialcitylist [newWatchList[i]]);
			}
		}
		mono.StartCoroutine (WatchAni (watchList));
	}

	/// <summary>
	/// The tween time is set before each move: first for the hop from oldCityCenterPos, then inside
	/// the loop for the following hop, or for the return to oldCityCenterPos after the last city.
	/// Each stop waits that time, starts the animation, plays "watch" and waits the rest of 4.5 s.
	/// With endTime 0.6 that is 0.6 s then 3.9 s.
	/// </summary>
	IEnumerator WatchAni(List<SpecialCity> watchList){
		isWatching = true;
		SetRollSpeed(oldCityCenterPos,new Vector2(watchList[0].visrect.x,watchList[0].visrect.y));
		float endTime=0f;
		for(int i=0;i<watchList.Count;i++){
			WatchNewSpecialCity (watchList [i]);
			// Cleared so this city is not toured again.
			watchList [i].specialfightsave.isNew = false;
			if (i == watchList.Count - 1) {
				endTime=SetRollSpeed(oldCityCenterPos,new Vector2(watchList[i].visrect.x,watchList[i].visrect.y));
			} else {
				endTime=SetRollSpeed(new Vector2(watchList[i].visrect.x,watchList[i].visrect.y),new Vector2(watchList[i+1].visrect.x,watchList[i+1].visrect.y));
			}
			yield return new WaitForSeconds (endTime);
			watchList [i].StartAni ();
			watchList [i].gcom.GetTransition ("watch").Play ();
			yield return new WaitForSeconds (4.5f-endTime);;
		}
		isWatching = false;
		mono.StartCoroutine (EndWatchCity (endTime));
	}

	private void WatchNewSpecialCity(SpecialCity city){
		scrollui.SetPosX(city.visrect.x, true);
		scrollui.SetPosY(city.visrect.y, true);
		SmallMapMoveToWatch (city);
	}

	private void SmallMapMoveToWatch(CityBase city){
		Vector3 v3=GetPositionClamp(city.point.position.x,city.point.position.y);
		smallMapViewObj.SetPosition(v3.x, v3.y, v3.z);
	}

	/// <summary>
	/// Returns to oldCity, which is set in Open and not changed by onchoose. It waits the last
	/// tween time, then reselects the current button, restores touch and starts the animation of
	/// each event city that has a save.
	/// </summary>
	IEnumerator EndWatchCity(float endTime){
		scrollui.SetPosX (oldCity.visrect.x, true);
		scrollui.SetPosY (oldCity.visrect.y, true);
		SmallMapMoveToWatch (oldCity);
		yield return new WaitForSeconds (endTime);
		control.nowBtn.ChooseNow (true);
		control.StopReceivingTouch = false;
		for (int i = 0; i < specialcitylist.Count; i++) {
			if (specialcitylist [i].GetSave() != null ) {
				specialcitylist [i].StartAni ();
			}
		}
	}

	/// <summary>
	/// Type 2 goes to position 4 or 5: 5 if 4 is taken, 4 if 5 is taken, otherwise a random one,
	/// since Range(4,6) yields 4 or 5. The other types pick a random free position among 1 to 3.
	/// </summary>
	private int GetSpecialcityID(int thistype){
		if (thistype == 2) {
			if (GameManager.savedata.GetCountrySpecialFightByCity (4) != null) {
				return 5;
			}
			if (GameManager.savedata.GetCountrySpecialFightByCity (5) != null) {
				return 4;
			} 
			return UnityEngine.Random.Range(4,6);
		}
		List<int> cityids = new List<int> ();
		for (int i = 0; i < 3; i++) {
			if (GameManager.savedata.GetCountrySpecialFightByCity (i + 1) == null) {
				cityids.Add (i);
			}
		}
		return 1+cityids[UnityEngine.Random.Range(0,cityids.Count)];

	}
		

	#region 随机事件类型

	private int GetSpecialType(){
		//2草鞋 不能连续
		//1金币 2个(有几个存档就有几个)
		//3粮食 2个(有几个存档就有几个)

		List<int> listall = new List<int> () { 1, 2, 3 };
		// Starts from types 1 to 3 and removes type 2 when one type-2 save exists, the last drawn
		// type, and any type with two or more saves. If nothing is left it logs an error and
		// returns 1 without updating lastSpecialIndex.
		if (GameManager.savedata.GetSpecialTypeCount (2) >= 1) {
			listall.Remove (2);
		}
		if (listall.Contains (lastSpecialIndex))
			listall.Remove (lastSpecialIndex);
		for (int i = listall.Count - 1; i >= 0; i--) {
			if (GameManager.savedata.GetSpecialTypeCount (listall [i]) >= 2&&listall.Contains(listall[i])) {
				listall.Remove (listall [i]);
			}
		}
		if (listall.Count > 0) {
			lastSpecialIndex = listall [UnityEngine.Random.Range (0, listall.Count)];
			return lastSpecialIndex;
		} else {
			Debug.LogError ("特殊城市的类型少于3个");
			return 1;
		}
	}
	#endregion

	#region 匹配玩家数据
	public List<int> GetEnemyStrengthList(int paynum,int nopayday){
		List<int> strengthlv = null;
		// nopayday is checked before paynum, so under 5 days the mix ignores the pay amount. Every
		// mix totals 15, one offset for each OnlineCity slot.
		if (nopayday < 3) {
			//起始,未充值,强者数量偏多
			strengthlv = GetEnemyStrengthList (5,5,3,2);
		} else if (nopayday < 5) {
			//起始,极少充值,强者数量偏多
			strengthlv = GetEnemyStrengthList (4,5,4,2);
		} else {
			if (paynum == 0) {
				// 极少充值未充值,强者数量偏少
				strengthlv =GetEnemyStrengthList (3,4,5,3);
			} else if (paynum < 500) {
				//少充值,强者数量和普通的数量一样
				strengthlv =GetEnemyStrengthList (4,5,4,2);	
			} else if (paynum < 1000) {
				//中充值,普者数量偏多
				strengthlv =GetEnemyStrengthList (4,6,3,2);	
			} else {
				//高充值,强者数量偏多
				strengthlv =GetEnemyStrengthList (5,5,3,2);	
			}
		}
		return strengthlv;
	}

	/// <summary>
	/// Expands the counts into a list of level offsets: (4,5,4,2) gives four −1, five 0, four 1 and
	/// two 2.
	/// </summary>
	public List<int> GetEnemyStrengthList(int ruo,int zhong, int qiang, int chaoqiang){
		List<int> strengthlv = new List<int> ();
		for (int i = 0; i < ruo; i++) {
			strengthlv.Add (-1);
		}
		for (int i = 0; i < zhong; i++) {
			strengthlv.Add (0);
		}
		for (int i = 0; i < qiang; i++) {
			strengthlv.Add (1);
		}
		for (int i = 0; i < chaoqiang; i++) {
			strengthlv.Add (2);
		}
		return strengthlv;
	}

	/// <summary>
	/// Returns with no changes when countrysave is null; otherwise it stamps cityRefreshTime before
	/// rebuilding.
	/// </summary>
	public void RefreshData() {
		if (GameManager.savedata.countrysave == null)
			return;
		
		GameManager.savedata.countrysave.cityRefreshTime = DateTime.Now;
		GameManager.savedata.UpdateCountrySave (GameManager.savedata.countrysave);

		int shuxingCount = 100;
		Debug.Log ("未充值天数：" + GameManager.savedata.GetAction ("nopayday"));
		Debug.Log ("累计充值金额：" + GameManager.savedata.GetAction ("pay"));

		int noPayDay =0;
		// TryParse leaves 0 when the action text is missing or not a number.
		int.TryParse (GameManager.savedata.GetAction ("nopayday"),out noPayDay);
		int pay = 0;
		int.TryParse (GameManager.savedata.GetAction ("pay"),out pay);

		List<int> cs = new List<int>();

		List<int> remaindiff = GetEnemyStrengthList (pay,noPayDay);

		List<int> diffArray = new List<int> ();
		for (int i = 0; i < OnlineCity; i++) {
			cs.Add (0);
			diffArray.Add (0);
			// Offsets are drawn without replacement, so the slots use exactly the mix from
			// GetEnemyStrengthList. Each level is countrysave.lv plus the offset, clamped to 2
			// through countryminelist.Count: lv 3 with −1 gives 2, and lv 1 with −1 gives 0, which
			// rises to 2.
			int random = UnityEngine.Random.Range(0,remaindiff.Count);
			int tempdiff = remaindiff[random];
			diffArray[i]=tempdiff;
			remaindiff.RemoveAt(random);
			cs[i] = GameManager.savedata.countrysave.lv + tempdiff;
			if (cs [i] < 2) {
				cs [i] = 2;
			}
			if (cs [i] > GameManager.localdata.countryminelist.Count) {
				cs [i] = GameManager.localdata.countryminelist.Count;
			}
		}

		// Slots beyond the existing saves get a new rival with id i + 1 at exactly level cs[i].
		// Existing saves with bad 1 are rerolled under their old id at lv plus their stored
		// strengthlv, up to shuxingCount rerolls per call. Unbroken saves are left alone.
		for (int i = 0; i < OnlineCity; i++) {
			if (i >= GameManager.savedata.countryfightsaves.Count) {

				CountryFightSave newSave = randomPlayer (i + 1, cs [i], cs [i]);
				if (newSave != null) {
					newSave.strengthlv = diffArray [i];
					GameManager.savedata.SaveCountryFightSave (newSave);
				}
			} else {

				if (GameManager.savedata.countryfightsaves [i].bad==1 && shuxingCount>0) {
					shuxingCount--;
					int level=GameManager.savedata.countrysave.lv+GameManager.savedata.countryfightsaves [i].strengthlv;
					if (level < 2) {
						level = 2;
					}
					if (level > GameManager.localdata.countryminelist.Count) {
						level = GameManager.localdata.countryminelist.Count;
					}
					CountryFightSave newSave = randomPlayer (GameManager.savedata.countryfightsaves [i].id,level,level);
					if (newSave != null) {
						newSave.strengthlv = GameManager.savedata.countryfightsaves [i].strengthlv;
						GameManager.savedata.SaveCountryFightSave (newSave);
					}
				}
			}
		}
	}

	/// <summary>
	/// Unlike RefreshData, this rerolls every slot and fixes levels by slot. When lv ≤ 2 or pay
	/// &gt; 0, slots 0 to 5 use lv−1, slots 6 to 10 use lv (both at least 2), and the rest use lv+1
	/// to lv+2. Otherwise every slot uses lv+1 to lv+2, capped at countryminelist.Count. Here
	/// diffArray is the maximum level passed to randomPlayer, not an offset. With lv 5 and pay 0,
	/// every slot draws levels 6 to 7.
	/// </summary>
	public void RefreshDataAll(){
		if (GameManager.savedata.countrysave == null) {
			NoticePanel.GetInstance ().Refresh ("你没有进过主公府！");
			return;
		}
		NoticePanel.GetInstance ().Refresh ("主公府征战已刷新！");

		GameManager.savedata.countrysave.cityRefreshTime = DateTime.Now;
		GameManager.savedata.UpdateCountrySave (GameManager.savedata.countrysave);

		int payLvdiff = 2;//一开始玩家都没充值
		Debug.Log ("未充值天数：" + GameManager.savedata.GetAction ("nopayday"));
		Debug.Log ("累计充值金额：" + GameManager.savedata.GetAction ("pay"));

		int noPayDay =0;
		int.TryParse (GameManager.savedata.GetAction ("nopayday"),out noPayDay);
		int pay = 0;
		int.TryParse (GameManager.savedata.GetAction ("pay"),out pay);

		List<int> cs = new List<int>();
		List<int> diffArray = new List<int> ();
		for(int i=0;i<OnlineCity;i++){
			cs.Add(0);
			diffArray.Add(0);
			if (GameManager.savedata.countrysave.lv <= payLvdiff || pay > 0) {
				if (i <= 5) {
					cs[i] = GameManager.savedata.countrysave.lv-1 ;
					if (cs [i] <= 2) {
						cs [i] = 2;
					}
					diffArray [i] = cs [i];
				} else if (i > 5 && i <=10) {
					cs [i] = GameManager.savedata.countrysave.lv;
					if (cs [i] <= 2) {
						cs [i] = 2;
					}
					diffArray [i] = cs [i];
				} else {
					cs [i] = GameManager.savedata.countrysave.lv +1;
					if (cs [i] > GameManager.localdata.countryminelist.Count) {
						cs [i] = GameManager.localdata.countryminelist.Count;
					}
					diffArray [i] = GameManager.savedata.countrysave.lv + 2;
					if (diffArray [i] > GameManager.localdata.countryminelist.Count) {
						diffArray [i] = GameManager.localdata.countryminelist.Count;
					}
				}
			} else {
				cs [i] = GameManager.savedata.countrysave.lv +1;
				if (cs [i] > GameManager.localdata.countryminelist.Count) {
					cs [i] = GameManager.localdata.countryminelist.Count;
				}
				diffArray [i] = GameManager.savedata.countrysave.lv + 2;
				if (diffArray [i] > GameManager.localdata.countryminelist.Count) {
					diffArray [i] = GameManager.localdata.countryminelist.Count;
				}
			}
		}
		for (int i = 0; i < OnlineCity; i++) {
			if (i >= GameManager.savedata.countryfightsaves.Count) {
				CountryFightSave newSave = randomPlayer (i+1, cs [i],diffArray[i]);
				if (newSave != null) {
					GameManager.savedata.SaveCountryFightSave (newSave);
				}
			} else {
				CountryFightSave newSave = randomPlayer (GameManager.savedata.countryfightsaves [i].id,cs [i],diffArray[i]);
				if (newSave != null) {
					GameManager.savedata.SaveCountryFightSave (newSave);
				}
			}
		}
	}


	//随机一个合适的玩家,找不到则返回null
	private CountryFightSave randomPlayer(int saveid,int minlv=0,int maxlv=0) {
		// Filters a copy of the AI list to countryLv within minlv to maxlv, applying that filter
		// only when both are positive, and drops any AI already used by a save.
		List<AiInfo> newelist = new List<AiInfo>( GameManager.localdata.ais);
		for (int i = newelist.Count - 1; i >= 0; i--) {
			if (minlv > 0 && maxlv > 0) {
				//排除范围以外的
				if (newelist [i].countryLv < minlv || newelist [i].countryLv > maxlv) {
					newelist.RemoveAt (i);
					continue;
				}
			}

			for (int j = 0; j < GameManager.savedata.countryfightsaves.Count; j++) {
				//排除范围里正在出现的
				if (GameManager.savedata.countryfightsaves[j].playerid == newelist[i].id) {
					newelist.RemoveAt (i);
					break;
				}
			}
		}
		if (newelist.Count == 0) {
			Debug.LogError ("AiInfo 太少了 minlv:"+minlv+" maxlv:"+maxlv);
		}
		if (newelist.Count > 0) {
			int random = UnityEngine.Random.Range (0, newelist.Count);
			AiInfo info = newelist [random];

			CountryFightSave save = new CountryFightSave ();
			save.id = saveid;
			save.playerid = info.id;
			save.lv = info.countryLv;
			save.coinGetTime = DateTime.Now;
			save.powerGetTime = DateTime.Now;
			CountryMineInfo infomine = 	GameManager.localdata.GetCountryMineInfo (save.lv);
			// Starting stock is 70 to 100 percent of the storage cap for the rival's level.
			save.coin =infomine.coinMaxMemory*  UnityEngine.Random.Range (70, 101)/100;
			save.power =infomine.powerMaxMemory* UnityEngine.Random.Range (70, 101)/100;
			save.bad = 0;
			List<int> tempcity = new List<int> ();
			// The city is a random number from 1 to MaxCityCount that no unbroken save holds, so a
			// broken save's own city can be reused. If none is free, city keeps its default value.
			for (int i = 0; i < MaxCityCount; i++) {
				bool overlap = false;
				for (int j = 0; j < GameManager.savedata.countryfightsaves.Count; j++) {
					if (i + 1 == GameManager.savedata.countryfightsaves[j].city&& GameManager.savedata.countryfightsaves [j].bad == 0) {
						overlap = true;
						break;
					}
				}
				if (!overlap) {
					tempcity.Add(i + 1);
				}
			}
			if(tempcity.Count>0){
				int ss = UnityEngine.Random.Range(0,tempcity.Count);
				save.city = tempcity[ss];
			}else{
				Debug.LogWarning ("没有找到破损的城市，为什么要调用刷新？");
			}
			return save;
		} else {
			return null;
		}
	}
	#endregion

	#region 领取返回
	/// <summary>
	/// Offers one box per call when the broken count has reached a tier not yet claimed; the box
	/// callback runs the daily check and then RefreshBox. The return value says whether a box was
	/// offered.
	/// </summary>
	public bool CheckBox()
	{

		if (GameManager.savedata.countrysave.boxIndex < GetBoxLevel())
		{
			BoxPanel.GetInstance().RefreshCountryBox(GameManager.savedata.countrysave.boxIndex + 1, () =>
			{
				CheckToNextDay();
				RefreshBox();
			});
			return true;
		}
		else
		{
			CheckToNextDay();
			return false;
		}
	}
	//新的领取宝箱线
	private int GetBadNum()
	{
		// Counts rivals with bad 1. Any city with no save makes the result 0, which keeps the box
		// tiers at 0 until every slot has data.
		int badNum = 0;
		for (int i = 0; i < citylist.Count; i++)
		{
			if (citylist[i].GetSave() == null)
			{
				return 0;
			}
			if (((CountryFightSave)citylist[i].GetSave()).bad == 1)
			{
				badNum++;
			}
		}
		return badNum;
	}
		
	/// <summary>
	/// Tiers start at 5, 10 and 15 broken cities; 12 broken gives level 2.
	/// </summary>
	private int GetBoxLevel()
	{
		int badNum = GetBadNum();
		if (badNum >= 15)
		{
			return 3;
		}
		else if (badNum >= 10)
		{
			return 2;
		}
		else if (badNum >= 5)
		{
			return 1;
		}
		else
		{
			return 0;
		}
	}
	#endregion
	public override void Show(bool b)
	{

		// The panel is rebuilt through Init whenever gcom or transform is missing, for example
		// after Show(false) has disposed it.
		if (gcom == null||transform==null)
		{
			GComponent c = UIPackage.CreateObject("country", "CountryFightPanel").asCom;
			GRoot.inst.AddChild(c);
			Init(c);
			gcom.fairyBatching = true;
			gcom.MakeFullScreen();

		}
		base.Show(b);
		if (b)
		{
			// Each opening clears the tour flag and lastLoginTime, so the midnight reset can fire
			// again in this session.
			isWatching=false;
			lastLoginTime=DateTime.MinValue;
			CountryPanel.GetInstance().gcom.visible = false;
			UIControlG.GetInstance ().addUI (this.transform.gameObject);
			if (GameManager.savedata.account.guide [9] == 0) GuideCountryFight.GetInstance ().Show (true);
		}
		else
		{
			// Stopping coroutines ends any tour early, so touch on CountryPanel is re-enabled here
			// rather than by EndWatchCity.
			mono.StopAllCoroutines ();
			CountryPanel.GetInstance ().control.StopReceivingTouch = false;
			UIControlG.GetInstance ().closeUI (this.transform.gameObject);
			Dispose ();
		}
	}
}
