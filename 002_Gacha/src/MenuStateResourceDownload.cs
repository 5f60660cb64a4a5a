/*
 * Runs the startup download sequence as a phase machine that advances once per Update call. It
 * optionally fetches user status, asks the server whether the text table and parameter tables have
 * new versions, and downloads whichever differ, paging each table into a string buffer. It then
 * starts the asset bundle, sound and resident resource downloads and polls each until it
 * completes. The nested progress helper shows a percentage blended from the file counts and the
 * two download rates. Server callbacks either move the phase forward or show a dialog whose OK
 * handler sets the error flag and the End phase, and StateChange then chooses the next menu state.
 */
using System;
using UnityEngine;

using LitJson;

public class MenuStateResourceDownload : MenuStateBase
{
	/// <summary>
	/// Sub-steps of Phase.CheckInfo. Connecting is set just before each request and has no case in
	/// the switch, so the frames spent waiting do nothing until the callback stores the next
	/// sub-step.
	/// </summary>
	private enum CheckInfoPhase
	{
		Text,
		Table,
		Resource,
		Archive,
		Finish,
		Connecting
	};

	/// <summary>
	/// Stored in the base class as an int. Declaration order matters: UpdateDownloadProgress treats
	/// every phase from CheckUpdate onward as a download phase.
	/// </summary>
	private enum Phase
	{
		None,
		UserStatusWait,
		CheckInfo,
		CheckUpdate,
		DLText,
		DLHtml,
		DLTable,
		DLArchive,
		DLAssetBundle,
		DLAssetBundleWait,
		DLSound,
		DLSoundWait,
		DLResource,
		DLResourceWait,
		StateChange,
		End,
	}

	/// <summary>
	/// Percentage display placed under the state's root object, with a fixed download message below
	/// it.
	/// </summary>
	private class UpdateProgress
	{
		private GameObject m_Root;
		private MenuText m_Text;
		private int m_DrawTextNum;

		public UpdateProgress( GameObject root )
		{
			Init( root );
		}

		public void SetActive( bool flag )
		{
			m_Root.SetActive( flag );
		}

		/// <summary>
		/// Clamps the input to 0..1. While the target is under 100 and above the shown value, the
		/// shown value rises by one per call, so a jump from 10% to 40% is drawn as 11, 12, ...
		/// over later frames. A target of 100, or any target at or below the shown value, is drawn
		/// at once.
		/// </summary>
		public void Update( float progress )
		{
			if( progress < 0.0f )
			{
				progress = 0.0f;
			}

			if( progress > 1.0f )
			{
				progress = 1.0f;
			}

			// Truncates rather than rounds, so 0.999 gives 99 and only a full 1.0 reaches 100.
			int drawTextNum = (int)( progress * 100.0f );
			if( ( m_DrawTextNum < drawTextNum ) && ( drawTextNum < 100 ) )
			{
				m_DrawTextNum++;
			}
			else
			{
				m_DrawTextNum = drawTextNum;
			}

			m_Text.SetText( m_DrawTextNum.ToString() + "%" );			
		}

		/// <summary>
		/// Both texts go on the "Top" layer, and their positions are relative to the new child
		/// root.
		/// </summary>
		private void Init( GameObject root )
		{
			m_Root = new GameObject( "UpdateProgress" );
			m_Root.transform.parent = root.transform;
			m_Root.transform.localPosition = new Vector3( 0.0f, 150.0f, 0.0f );
			m_Root.layer = LayerMask.NameToLayer( "Top" );

			GameObject download_per = MenuSceneBase.InstantiateMenuText();
			download_per.transform.parent = m_Root.transform;
			download_per.transform.localPosition = new Vector3( 350.0f, -733.0f, -1.0f );
			m_Text = download_per.GetComponent<MenuText>();
			m_Text.SetAnchor( TextAnchor.UpperRight );
			m_Text.SetAlignment( TextAlignment.Right );
			m_Text.SetText( "0%" );
			m_Text.SetLayer( LayerMask.NameToLayer( "Top" ) );

			m_DrawTextNum = 0;

			GameObject msg = MenuSceneBase.InstantiateMenuText();
			msg.layer = LayerMask.NameToLayer( "Top" );
			msg.transform.parent = m_Root.transform;
			msg.transform.localPosition = new Vector3( 320.0f, (-960.0f + 160.0f), -1.0f );
			MenuText msg_text = msg.GetComponent<MenuText>();
			msg_text.SetAnchor( TextAnchor.UpperCenter );
			msg_text.SetAlignment( TextAlignment.Center );
			msg_text.SetText( StringTable.Instance.GetText( "menu_data_download" ) );
			msg_text.SetLayer( LayerMask.NameToLayer( "Top" ) );
		}
	}

	/// <summary>
	/// Stays None unless StateChange picks a target; while it is None, no state change is
	/// requested.
	/// </summary>
	private MenuSceneMain.MenuState m_NextState = MenuSceneMain.MenuState.None;
	private GameObject m_Root;
	/// <summary>
	/// The table_name array from the table update response; the DLTable phase walks it by index.
	/// </summary>
	private JsonData m_UpdateTableList;
	private JsonData m_UpdateResourceList;
	private JsonData m_UpdateArchiveList;
    private int m_UpdateTableListIdx = 0;
	private int m_UpdateResourceListIdx = 0;
	private int m_UpdateArchiveListIdx = 0;
	private int m_Html_Idx = 0;
	/// <summary>
	/// The *_update flags are set when the server version differs from the stored one. The *_end
	/// flags are set after a successful save, so CheckUpdate does not return to that download.
	/// </summary>
	private bool m_table_update = false;
	private bool m_text_update = false;
	private bool m_table_update_end = false;
	private bool m_text_update_end = false;
	private string m_NewTableVersion;
	private string m_NewTextVersion;

	/// <summary>
	/// Total is 1 for the text table plus one per table name. With a text update and three tables
	/// the total is 4, and after the text is saved, progress is 1/4.
	/// </summary>
	private int m_UpdateFileNum = 0;
	private int m_UpdateFileCount = 0;

	/// <summary>
	/// Set by every error dialog's OK handler; StateChange then sends the user to Title instead of
	/// running setup.
	/// </summary>
	private bool m_is_error = false;

	private bool m_GetUserStatusFinish = false;

	/// <summary>
	/// Paging state for one table: the buffer holds the row fragments joined so far, and the offset
	/// and row count are sent with each request as strings.
	/// </summary>
	private string m_StrTableBuf;
	private string m_StrTableOffset;
	private string m_StrTableRowCnt;

	private CheckInfoPhase m_CheckInfoPhase;
	private UpdateProgress m_UpdateProgress;

	/// <summary>
	/// Runs before Init. The later version checks compare the server versions against the stored
	/// versions reset here.
	/// </summary>
	public MenuStateResourceDownload( MenuSceneMain parent ) : base( parent )
	{
		// 翻訳データが存在しない場合はバージョンを初期化する
		if( StringTable.Instance.HasUpdateTable() == false )
		{
			SessionDataManager.InitTextVersion();
		}

		// パラメータテーブルが存在しない場合はバージョンを初期化する
		if( ParameterUpdateManager.IsExistsAllUpdateTable() == false )
		{
			SessionDataManager.InitTableVersion();
		}

		// パラメータテーブル保存用のディレクトリを作成
		ParameterUpdateManager.CreateUpdateDirectory();
	}

	/// <summary>
	/// Resets paging for a fresh table: empty buffer, offset 0, pages of 1000 rows.
	/// </summary>
	private void InitTableBuf()
	{
		m_StrTableBuf = string.Empty;
		m_StrTableOffset = "0";
		m_StrTableRowCnt = "1000";
	}

	/// <summary>
	/// True when no uuid is saved or the parent scene reports tutorial mode. It skips the table
	/// check, is passed to the sound download, and selects DataInit in StateChange.
	/// </summary>
	private bool m_is_inTutorial = false;
	/// <summary>
	/// Freezes the percentage display once an error dialog has been shown.
	/// </summary>
	private bool m_stop_progress = false;

	private void SetPhase( Phase phase )
	{
		base.SetPhase( (int)phase );
	}

	private Phase GetPhase()
	{
		return (Phase)base.GetPhase();
	}

	~MenuStateResourceDownload()
	{
	}

	/// <summary>
	/// Starts the user status request only when a uuid is saved. Otherwise it goes straight to
	/// CheckInfo in tutorial mode.
	/// </summary>
	public override void Init()
	{
		m_ParentScene.SetReturnObjRenderEnable( false );

		TipsManager.Instance.SetVisible( true );
		m_ParentScene.SetActiveConnectingPos( true, new Vector2( 320.0f, -360.0f ) );

		m_Root = new GameObject( "ResourceDownload" );
		m_Root.transform.localPosition = new Vector3( -320.0f, 690.0f, -960.0f );

		m_UpdateProgress = new UpdateProgress( m_Root );

		// Clears earlier download state in both managers, since their rates feed the progress
		// display.
		SoundPlayer.Instance.ResetDownloadAsset();
		AssetBundleManager.Instance.ResetDownloadAsset();

		// 再起動じゃなくて、かつチュートリアルが終わっているならログインボーナスに移行する
		if( PlayerPrefs.GetString( "uuid" ) != string.Empty )
		{
			GetUserStatus();

			SetPhase( Phase.UserStatusWait );
		}
		// 再起動じゃなくて、かつチュートリアルが終わっていないならチュートリアルフェーズをスキップする
		else
		{
			m_is_inTutorial = true;
			SetPhase( Phase.CheckInfo );
		}
	}

	/// <summary>
	/// Weights the parts as 50% file count, 40% sound and 10% resident resources. With 1 of 4
	/// files, sound at 0.5 and resources at 0, the result is 0.125 + 0.2 = 0.325, shown as 32%.
	/// With no files to update, the file part counts as complete.
	/// </summary>
	private void UpdateDownloadProgress()
	{
		float progress = 0.0f;
		if( Phase.CheckUpdate <= GetPhase() )
		{
			if( m_UpdateFileNum != 0 )
			{
				progress = (float)m_UpdateFileCount / m_UpdateFileNum;
			}
			else
			{
				progress = 1.0f;
			}
		}
		else
		{
			progress = 0.0f;  //status, checkinfo
		}

		float msg_progress = progress * 0.5f
						   + SoundPlayer.Instance.soundLoadRate * 0.4f
						   + AssetBundleManager.Instance.ResidentResourceDownloadProgress * 0.1f;

		m_UpdateProgress.Update( msg_progress );
	}

	public override void Update()
	{
		if( m_stop_progress == false )
		{
			UpdateDownloadProgress();
		}

		switch( GetPhase() )
		{
		// Waits for the GetUserStatus callback. On failure that callback leaves for Title itself,
		// so this phase never sees an error.
		case Phase.UserStatusWait:

			if( m_GetUserStatusFinish == false )
			{
				break;
			}

			// チュートリアルから起動しているなら、テーブルの更新などはしない
			if( m_ParentScene.IsTutorialNow() == true )
			{
				m_is_inTutorial = true;

				// ただしステータスが切り替わった際にFLASHを全て読み込んでおきたいのでSetPhase( Phase.DLAssetBundle ); は呼ばない
				SetPhase( Phase.CheckInfo );
			}
			else
			{
				SetPhase( Phase.CheckInfo );
			}
			break;

		case Phase.CheckInfo:
			switch( m_CheckInfoPhase )
			{
			case CheckInfoPhase.Text:
				m_CheckInfoPhase = CheckInfoPhase.Connecting;

				new ConnectGetTextUpdate( m_ParentScene,
					( ConnectBase connect, ResponseData response ) =>
					{
						if( response.result == true )
						{
							JsonData result_data = response.data.ToObject();
							JsonData text_data = result_data.GetField( "TextUpdateData" );

							if( ( text_data != null ) &&
								( text_data.GetJsonType() != JsonType.None ) )
							{
								// Any mismatch triggers a download, not just a higher version.
								string version = text_data.GetField( "version" ).ToString();
								if( version != SessionDataManager.GetTextVersion() )
								{
									m_NewTextVersion = version;
									m_text_update = true;
								}
							}

							m_CheckInfoPhase = CheckInfoPhase.Table;
						}
						else
						{
							// Same error pattern as the other requests: stop the percentage, play
							// the dialog sound, and end with the error flag set once OK is
							// pressed.
							m_stop_progress = true;
							m_ParentScene.GetMenuMessageDialog().PlaySE(); 
							m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Ok,
							( bool isYes ) =>
							{
								m_is_error = true;
								SetPhase( Phase.End );
							} );
						}
					} );

				break;

			case CheckInfoPhase.Table:
				// In tutorial mode the table check is skipped, so only the text table can be
				// updated.
				if( m_is_inTutorial == true )
				{
					m_CheckInfoPhase = CheckInfoPhase.Finish;
				}
				else
				{
					m_CheckInfoPhase = CheckInfoPhase.Connecting;

					new ConnectGetTableUpdate( m_ParentScene,
						( ConnectBase connect, ResponseData response ) =>
						{
							if( response.result == true )
							{
								JsonData result_data = response.data.ToObject();
								JsonData table_data = result_data.GetField( "TableUpdateData" );

								if( ( table_data != null ) &&
									( table_data.GetJsonType() != JsonType.None ) )
								{
									m_UpdateTableList	= table_data.GetField( "table_name" );

									// An empty table_name array leaves m_table_update false, so no
									// tables are downloaded.
									if( m_UpdateTableList.Count > 0 )
									{
										JsonData table = m_UpdateTableList[ 0 ];
										if( ( m_UpdateTableList != null ) && 
											( table.GetJsonType() != JsonType.None ) )
										{
											m_NewTableVersion = table_data.GetField( "version" ).ToString();
											m_table_update = true;
										}
									}
								}

								m_CheckInfoPhase = CheckInfoPhase.Finish;
							}
							else
							{
								m_stop_progress = true;
								m_ParentScene.GetMenuMessageDialog().PlaySE(); 
								m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Ok,
								( bool isYes ) =>
								{
									m_is_error = true;
									SetPhase( Phase.End );
								} );
							}
						} );
				}
				break;

			// Totals the files for the progress display. If nothing needs updating, the progress
			// text stays hidden and the sequence goes straight to the asset bundles.
			case CheckInfoPhase.Finish:
				if( m_text_update == true )
				{
					m_UpdateFileNum++;
				}

				if( m_table_update == true )
				{
					m_UpdateFileNum += m_UpdateTableList.Count;
				}

				if( m_UpdateFileNum != 0 )
				{
					m_UpdateProgress.SetActive( true );

					SetPhase( Phase.CheckUpdate );
				}
				else
				{
					SetPhase( Phase.DLAssetBundle );
				}
				break;
			}
			break;

		// ダウンロード要求
		case Phase.CheckUpdate:		//次のダウンロードフェーズ(DLText, DLTable, DLAssetBundle)に分岐する。
			// The order of checks puts the text table first and the parameter tables second. Each
			// finished download sets its end flag and returns here, so the dispatch moves on to
			// asset bundles once both are done.
			if( IsInitPhase() == true )
			{
				// 翻訳データ更新確認
				if( ( m_text_update == true ) && ( m_text_update_end == false ) )
				{
					SetPhase( Phase.DLText );
				}
				// パラメータテーブル更新
				else if( ( m_table_update == true ) && ( m_table_update_end == false ) )
				{
					InitTableBuf();
					SetPhase( Phase.DLTable );
				}
				// パラメータテーブル更新無し
				else
				{
					SetPhase( Phase.DLAssetBundle );
				}
			}
			break;

		case Phase.DLText:
			if( IsInitPhase() == true )
			{
				// The language string names the request and also selects which localized slot the
				// response is saved into.
				string language = "jp";

				//翻訳データを持ってくるconnect DLされた翻訳データは、StringTable.csに保存される。
				new ConnectGetTextData( m_ParentScene, language,
					( ConnectBase connect, ResponseData response ) =>
					{
						if( response.result == true )
						{
							Debug.Log( "response.response:" + response.response );

							// 翻訳テーブルを保存
							bool result = true;
							if( language == "jp" )
							{
								result = StringTable.Instance.SaveUpdateTable( StringTable.Localize.JP, response.response );
							}
							else
							{
								result = StringTable.Instance.SaveUpdateTable( StringTable.Localize.EN, response.response );
							}

							// 保存失敗
							if( result == false )
							{
								m_ParentScene.DispMessageDialog( StringTable.Instance.GetText( "dialog_alert_storage_over" ), MenuMessageDialog.Type.Ok,
								( bool isYes ) =>
								{
									m_is_error = true;
									SetPhase( Phase.End );
								} );
							}
							else
							{
								// ロード失敗(本来起こり得ないが念のため)
								StringTable.Instance.LoadUpdateTable();
								// Reloads the saved table and checks that it exists. The version
								// is stored only after this succeeds, so a failed save keeps the
								// old version and the check will differ again on the next run.
								if( StringTable.Instance.HasUpdateTable() == false )
								{
									m_ParentScene.DispMessageDialog( StringTable.Instance.GetText( "dialog_alert_storage_over" ), MenuMessageDialog.Type.Ok,
									( bool isYes ) =>
									{
										m_is_error = true;
										SetPhase( Phase.End );
									} );
								}
								else
								{
									// 新しいテーブルに更新
									SessionDataManager.SetTextVersion( m_NewTextVersion );

									//ここまで来たら正常にDL完了しローカルへの保存も完了してるのでtrue
									m_text_update_end = true;

									// ダウンロード数をカウント
									m_UpdateFileCount++;

									// Returns to the dispatcher, which then moves on to the tables
									// or the asset bundles.
									SetPhase( Phase.CheckUpdate );
								}
							}
						}
						else
						{
							m_stop_progress = true;
							m_ParentScene.GetMenuMessageDialog().PlaySE(); 
							m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Ok,
							(bool isYes) =>
							{
								m_is_error = true;
								SetPhase( Phase.End );
							} );
						}
					} );
			}
			break;

		case Phase.DLTable:
			// One request fetches one page of the current table. Setting DLTable again after a
			// page is what lets the guarded block send the next page request.
			if( (IsInitPhase() == true) && (m_UpdateTableList != null) )
			{
				JsonData table_name_json = m_UpdateTableList[ m_UpdateTableListIdx ];
				string table_name = table_name_json.ToString();

				Debug.Log( "table_name:" + table_name );

				//パラメータテーブルを持ってくるconnect DLした情報はパラメータテーブルと同じあたいまで更新する。
				new ConnectGetTableData( m_ParentScene, table_name, m_StrTableOffset, m_StrTableRowCnt, m_NewTableVersion,
					( ConnectBase connect, ResponseData response ) =>
					{
						if( response.result == true )
						{
							// A response containing ":[]}" is treated as an empty page, meaning
							// the table is complete. Otherwise the rows between the header
							// {"name":[ and the last ]} are cut out. For a table named items,
							// {"items":[{"a":1},{"a":2}]} yields {"a":1},{"a":2}.
							if( response.data.IndexOf( ":[]}" ) == -1 )
							{
								string tail_str = "{\"" + table_name + "\":[";
								int table_data_start = response.data.IndexOf( tail_str ) + tail_str.Length;
								int table_data_end = response.data.LastIndexOf( "]}" );
							
								string table_data = response.data.Substring( table_data_start, ( table_data_end - table_data_start ) );
							
								// Adds a comma between pages so the joined fragments form one
								// valid array body.
								if( m_StrTableBuf != string.Empty )
								{
									m_StrTableBuf += ",";
								}
								m_StrTableBuf += table_data;

								// OFFSET数値加算
								int offset = int.Parse( m_StrTableOffset ) + int.Parse( m_StrTableRowCnt );
								m_StrTableOffset = offset.ToString();

								SetPhase( Phase.DLTable );
							}
							else
							{
								// パラメータテーブルを保存
								bool result = true;
								
								// Wraps the joined rows in the same header, giving one complete
								// JSON object per table.
								string head_str = "{\"" + table_name + "\":[";
								string jsonUpdateData = head_str + m_StrTableBuf + "]}";
								
								result = ParameterUpdateManager.SaveLocalTable( table_name, jsonUpdateData );

								// ダウンロード数をカウント
								m_UpdateFileCount++;

								// Advances to the next table name. A failed save of a table other
								// than the last stops the sequence with the storage alert.
								if( ++m_UpdateTableListIdx < m_UpdateTableList.Count )
								{
									// 保存失敗　パラメータテーブル更新失敗時はSDカード容量不足を想定
									if( result == false )
									{
										m_stop_progress = true;
										m_ParentScene.GetMenuMessageDialog().PlaySE(); 

										m_ParentScene.DispMessageDialog( StringTable.Instance.GetText( "dialog_alert_storage_over" ), MenuMessageDialog.Type.Ok,
										( bool isYes ) =>
										{
											m_is_error = true;
											SetPhase( Phase.End );
										} );
									}
									else
									{
										SetPhase( Phase.DLTable );
									}
								}
								else
								{
									// After the last table, everything is committed with SaveAll.
									// The table version is stored only if that succeeds.
									result = ParameterUpdateManager.SaveAll();
									if( result == false )
									{
										m_stop_progress = true;
										m_ParentScene.GetMenuMessageDialog().PlaySE(); 

										m_ParentScene.DispMessageDialog( StringTable.Instance.GetText( "dialog_alert_storage_over" ), MenuMessageDialog.Type.Ok,
										( bool isYes ) =>
										{
											m_is_error = true;
											SetPhase( Phase.End );
										} );
									}
									else
									{
										// 新しいテーブルに更新
										SessionDataManager.SetTableVersion( m_NewTableVersion );

										//ここまで来たら正常にDL完了しローカルへの保存も完了してるのでtrue
										m_table_update_end = true;

										SetPhase( Phase.CheckUpdate );
									}
								}
								// Clears the buffer and offset after each finished table, so the
								// next table starts paging from row 0.
								InitTableBuf();
							}
						}
						else
						{
							m_stop_progress = true;
							m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Ok,
							( bool isYes ) =>
							{
								m_is_error = true;
								SetPhase( Phase.End );
							} );
						}
					} );

			}
			break;

		case Phase.DLAssetBundle:
			AssetBundleManager.Instance.ResetAll( true );

			SetPhase( Phase.DLAssetBundleWait );
			break;

		case Phase.DLAssetBundleWait:
			// Readiness and init error are both checked on the same frame. On error, the phase is
			// set to None, which has no case, so polling stops until the dialog's OK handler sets
			// End.
			bool assetBundle_ready = AssetBundleManager.IsReady();
			if( assetBundle_ready )
			{

				SetPhase( Phase.DLSound );
			}

			if( AssetBundleManager.IsInitError() == true )
			{
				m_stop_progress = true;
				
				m_ParentScene.GetMenuMessageDialog().PlaySE(); 

				m_ParentScene.DispMessageDialog( StringTable.Instance.GetText( "connect_error_common" ), MenuMessageDialog.Type.Ok,
                (bool isYes) =>
				{
					m_is_error = true;
					SetPhase( Phase.End );
				} );

				SetPhase( Phase.None );
			}
			break;
			
		case Phase.DLSound:
			SoundPlayer.Instance.StartDownload(m_is_inTutorial);
			
			SetPhase( Phase.DLSoundWait );
			break;
			
		case Phase.DLSoundWait:
			// Reaching 1.0 marks completion whether the download succeeded or failed, so the error
			// flag is read only after that.
			float soundLoadRate = SoundPlayer.GetInstance().soundLoadRate;

			if( soundLoadRate >= 1.0f )
			{
					if( SoundPlayer.Instance.isDownloadError == true )
					{
						m_stop_progress = true;
						
						m_ParentScene.GetMenuMessageDialog().PlaySE(); 
						
						m_ParentScene.DispMessageDialog( StringTable.Instance.GetText("dialog_text_resource_error"), MenuMessageDialog.Type.Ok,
						(bool isYes) =>
						{
							m_is_error = true;
							SetPhase( Phase.End );
						} );
						
						// Parks in None so the next frames idle while the dialog is open.
						SetPhase( Phase.None );
					}
					else
					{
						SetPhase( Phase.DLResource );
					}
			}
			break;
			
		case Phase.DLResource:
			// Same start-then-poll pattern as the sound download, using the resident resource
			// progress and error flag.
			AssetBundleManager.Instance.StartResidentResourceDownload();
			
			SetPhase( Phase.DLResourceWait );
			break;
			
		case Phase.DLResourceWait:
			float residentResourceDownloadProgress = AssetBundleManager.Instance.ResidentResourceDownloadProgress;

			if( residentResourceDownloadProgress >= 1.0f )
			{
				if( AssetBundleManager.Instance.isResidentResourceDownloadError == true )
				{
					m_stop_progress = true;
					
					m_ParentScene.GetMenuMessageDialog().PlaySE(); 
					
					m_ParentScene.DispMessageDialog( StringTable.Instance.GetText("dialog_text_resource_error"), MenuMessageDialog.Type.Ok,
					(bool isYes) =>
					{
						m_is_error = true;
						SetPhase( Phase.End );
					} );
					
					SetPhase( Phase.None );
				}
				else
				{
					SetPhase( Phase.End );
				}
			}
			break;

		// Waits half a second of phase time before changing state.
		case Phase.End:
			if( IsInitPhase() == true )
			{
			}

			// 次のシーンの作成待ち
			if( GetPhaseSec() > 0.5f )
			{
				SetPhase( Phase.StateChange );
			}
			break;

		// Buttons are re-enabled on both paths. Only a run without errors performs the setup calls
		// after the downloads.
		case Phase.StateChange:
			if( IsInitPhase() == true )
			{
				m_ParentScene.SetButtonEnable( true );
				if( ! m_is_error )
				{
					PartsCategoryManager.CreateTable();
					BillingItemData.InitBillingDataList();
					
					UserHasTrailKriegerManager.UpdateConstData();
		
					// Next state: a saved uuid leads to DataInit in tutorial mode and LoginBonus
					// otherwise. No uuid but a saved tutorial-stage key leads to Register. Neither
					// starts the tutorial battle coroutine and leaves m_NextState at None, so no
					// change is requested here.
					bool have_uuid = false;
		
		            if( PlayerPrefs.GetString( "uuid" ) != string.Empty )
		            {
		                have_uuid = true;
		            }
		            
					Debug.Log("uuid:"+PlayerPrefs.GetString("uuid"));
					if( have_uuid )
					{
						if( m_is_inTutorial )
						{
							m_NextState = MenuSceneMain.MenuState.DataInit;
						}
						else
						{
							m_NextState = MenuSceneMain.MenuState.LoginBonus;
						}
					}
					else if( PlayerPrefs.HasKey("CLEAR_TUTORIAL_STAGE0") )
					{
						// 何かの拍子でUUIDのセーブが消えてしまういうバグがあったが、再現方法がわからないため、
						// 最大限の安全策で入れておく
						m_NextState = MenuSceneMain.MenuState.Register;
					}
					else
					{
						m_ParentScene.SetActiveConnecting( false );

						m_ParentScene.StartCoroutine( MenuTutorialManager.StartBattle0() );
					}
				}
				else
				{
					// Any error path ends on the Title state with the connecting indicator hidden.
					m_ParentScene.SetActiveConnecting( false );

					m_NextState = MenuSceneMain.MenuState.Title;
				}

                // Releases unused assets and runs a collection after the download work, before the
                // next state starts.
                Resources.UnloadUnusedAssets();
                System.GC.Collect();

				if( m_NextState != MenuSceneMain.MenuState.None )
				{
					ReqChangeState( m_NextState );
					StateOut();
				}
			}
			break;
		}
	}

	/// <summary>
	/// On failure the dialog's handler goes straight to Title with a fade and calls StateOut,
	/// bypassing the End and StateChange phases.
	/// </summary>
	private void GetUserStatus()
	{
		new ConnectGetUserStatus( m_ParentScene,
			( ConnectBase connect, ResponseData response ) =>
			{
				if( response.result == true )
				{
					m_GetUserStatusFinish = true;
				}
				else
				{
					m_ParentScene.GetMenuMessageDialog().PlaySE(); 

					m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Ok,
						(bool isYes) =>
						{
							m_ParentScene.SetActiveConnecting( false );

							ReqChangeState( MenuSceneMain.MenuState.Title );
							m_ParentScene.MenuFadeOut( 0.2f, 0.0f );
							StateOut();

						} );
				}
			} );
	}

	/// <summary>
	/// Destroying the root also removes the progress texts, which were created as its children.
	/// </summary>
	public override void Destroy()
	{
		GameObject.Destroy( m_Root );

		m_Root = null;
	}

	public override void OnGUI()
	{

	}

	/// <summary>
	/// Marks the state finished, sets the phase to None so Update stops acting, and hides the tips
	/// shown in Init.
	/// </summary>
	public override void StateOut()
	{
		SetFinishState( true );
		base.SetPhase( (int)Phase.None );

		TipsManager.Instance.SetVisible( false );
	}
}
