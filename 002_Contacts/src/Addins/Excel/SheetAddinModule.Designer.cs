namespace Addins.Excel
{
    #region Designer 생성 코드

    /// <summary>
    /// 리본과 상황 메뉴 구성 요소를 초기화하는 디자이너 코드입니다.
    /// </summary>
    partial class SheetAddinModule : global::AddinExpress.MSO.ADXAddinModule
    {
        private global::System.ComponentModel.IContainer components;

        // 이 메서드의 내용을 코드 편집기를 사용하여 수정하지 마십시오.
        private void InitializeComponent()
        {
            components = new global::System.ComponentModel.Container();
            ribbonTab = new global::AddinExpress.MSO.ADXRibbonTab(components);
            messageGroup = new global::AddinExpress.MSO.ADXRibbonGroup(components);
            sendMessageButton = new global::AddinExpress.MSO.ADXRibbonButton(components);
            addressBookButton = new global::AddinExpress.MSO.ADXRibbonButton(components);
            removeDuplicatesButton = new global::AddinExpress.MSO.ADXRibbonButton(components);
            navigationGroup = new global::AddinExpress.MSO.ADXRibbonGroup(components);
            homePageButton = new global::AddinExpress.MSO.ADXRibbonButton(components);
            accountButton = new global::AddinExpress.MSO.ADXRibbonButton(components);
            helpButton = new global::AddinExpress.MSO.ADXRibbonButton(components);
            excelAppEvents = new global::AddinExpress.MSO.ADXExcelAppEvents(components);
            cellContextMenu = new global::AddinExpress.MSO.ADXContextMenu(components);
            cellSendButton = new global::AddinExpress.MSO.ADXCommandBarButton(components);
            contextMenuImages = new global::System.Windows.Forms.ImageList(components);
            rowContextMenu = new global::AddinExpress.MSO.ADXContextMenu(components);
            rowSendButton = new global::AddinExpress.MSO.ADXCommandBarButton(components);
            columnContextMenu = new global::AddinExpress.MSO.ADXContextMenu(components);
            columnSendButton = new global::AddinExpress.MSO.ADXCommandBarButton(components);

            this.ribbonTab.Caption = "가온메시지";
            this.ribbonTab.Controls.Add(this.messageGroup);
            this.ribbonTab.Controls.Add(this.navigationGroup);
            this.ribbonTab.Id = "adxRibbonTab_3b8cb9352a2f44108d4aae95c0f55c6a";
            this.ribbonTab.Ribbons = global::AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;

            this.messageGroup.AutoScale = true;
            this.messageGroup.Caption = "가 온 메 시 지";
            this.messageGroup.Controls.Add(this.sendMessageButton);
            this.messageGroup.Controls.Add(this.addressBookButton);
            this.messageGroup.Controls.Add(this.removeDuplicatesButton);
            this.messageGroup.Id = "adxRibbonGroup_764292d47de84c599e93852ceee3f855";
            this.messageGroup.ImageTransparentColor = global::System.Drawing.Color.Transparent;
            this.messageGroup.Ribbons = global::AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;

            this.sendMessageButton.Caption = "문자전송";
            this.sendMessageButton.Glyph = global::Addins.Excel.ImageResources.sms_icon32x32;
            this.sendMessageButton.Id = "adxRibbonButton_210110f7acbe4ab4a0b675afb42d2798";
            this.sendMessageButton.ImageTransparentColor = global::System.Drawing.Color.Transparent;
            this.sendMessageButton.Ribbons = global::AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.sendMessageButton.Size = global::AddinExpress.MSO.ADXRibbonXControlSize.ADXRibbonXControlSizeLarge;
            this.sendMessageButton.SuperTip = "현재 시트의 전화번호를 찾아서 메시지, 그림 등 다양한 문자를 전송합니다";
            this.sendMessageButton.OnClick += new global::AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.SendMessageButton_OnClick);

            this.addressBookButton.Caption = "주소록 등록";
            this.addressBookButton.Glyph = global::Addins.Excel.ImageResources.addr_icon32x32;
            this.addressBookButton.Id = "adxRibbonButton_616612231dc14adab6013e9500467e0c";
            this.addressBookButton.ImageTransparentColor = global::System.Drawing.Color.Transparent;
            this.addressBookButton.Ribbons = global::AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.addressBookButton.Size = global::AddinExpress.MSO.ADXRibbonXControlSize.ADXRibbonXControlSizeLarge;
            this.addressBookButton.SuperTip = "선택된 전화번호를 가온메시지 홈페이지의 주소록으로 등록합니다";
            this.addressBookButton.OnClick += new global::AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.AddressBookButton_OnClick);

            this.removeDuplicatesButton.Caption = "중복 정리";
            this.removeDuplicatesButton.Glyph = global::Addins.Excel.ImageResources.overlap_icon32x32;
            this.removeDuplicatesButton.Id = "adxRibbonButton_89b223bb6aac421f82f7cbb919795c29";
            this.removeDuplicatesButton.ImageTransparentColor = global::System.Drawing.Color.Transparent;
            this.removeDuplicatesButton.Ribbons = global::AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.removeDuplicatesButton.Size = global::AddinExpress.MSO.ADXRibbonXControlSize.ADXRibbonXControlSizeLarge;
            this.removeDuplicatesButton.SuperTip = "현재 시트에서 중복된 전화번호를 찾아서 제거하고 새로운 시트로 저장합니다";
            this.removeDuplicatesButton.OnClick += new global::AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RemoveDuplicatesButton_OnClick);

            this.navigationGroup.Caption = "이 동";
            this.navigationGroup.Controls.Add(this.homePageButton);
            this.navigationGroup.Controls.Add(this.accountButton);
            this.navigationGroup.Controls.Add(this.helpButton);
            this.navigationGroup.Id = "adxRibbonGroup_2f479c4b014248be9d7d5296ca838c97";
            this.navigationGroup.ImageTransparentColor = global::System.Drawing.Color.Transparent;
            this.navigationGroup.Ribbons = global::AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;

            this.homePageButton.Caption = "가온메시지 홈페이지";
            this.homePageButton.Glyph = global::Addins.Excel.ImageResources.home_icon16x16;
            this.homePageButton.Id = "adxRibbonButton_5765dda47e9049a1a802c2584773c94a";
            this.homePageButton.ImageTransparentColor = global::System.Drawing.Color.Transparent;
            this.homePageButton.Ribbons = global::AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.homePageButton.SuperTip = "가온메시지 홈페이지를 엽니다";
            this.homePageButton.OnClick += new global::AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.HomePageButton_OnClick);

            this.accountButton.Caption = "전용계좌";
            this.accountButton.Glyph = global::Addins.Excel.ImageResources.account_icon_16x16;
            this.accountButton.Id = "adxRibbonButton_9917516315334ca8a915606d784ba9fb";
            this.accountButton.ImageTransparentColor = global::System.Drawing.Color.Transparent;
            this.accountButton.Ribbons = global::AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.accountButton.SuperTip = "입금 계좌 안내 및 입금 알림 설정을 합니다";
            this.accountButton.OnClick += new global::AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.AccountButton_OnClick);

            this.helpButton.Caption = "액셀애드인 도움말";
            this.helpButton.Glyph = global::Addins.Excel.ImageResources.help_icon16x16;
            this.helpButton.Id = "adxRibbonButton_5866cac9bfce425db6eec9371bf41983";
            this.helpButton.ImageTransparentColor = global::System.Drawing.Color.Transparent;
            this.helpButton.Ribbons = global::AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.helpButton.SuperTip = "홈페이지에서 도움말을 봅니다";
            this.helpButton.OnClick += new global::AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.HelpButton_OnClick);

            this.excelAppEvents.WorkbookBeforeClose += new global::AddinExpress.MSO.ADXHostBeforeAction_EventHandler(this.ExcelAppEvents_WorkbookBeforeClose);

            this.cellContextMenu.SupportedApp = global::AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.cellSendButton.Caption = "가온메시지 문자보내기";
            this.cellSendButton.ControlTag = "62623a5c-3448-4054-b077-f90b1edbc843";
            this.cellSendButton.ImageList = this.contextMenuImages;
            this.cellSendButton.ImageTransparentColor = global::System.Drawing.Color.LightGray;
            this.cellSendButton.Style = global::AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.cellSendButton.Temporary = true;
            this.cellSendButton.UpdateCounter = 12;
            this.cellSendButton.Click += new global::AddinExpress.MSO.ADXClick_EventHandler(this.CellSendButton_Click);
            this.cellContextMenu.CommandBarName = "Cell";
            this.cellContextMenu.CommandBarTag = "0fa436f8-b319-4fc5-97ed-8a36567322f8";
            this.cellContextMenu.Controls.Add(this.cellSendButton);
            this.cellContextMenu.SupportedApps = global::AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.cellContextMenu.Temporary = true;
            this.cellContextMenu.UpdateCounter = 15;

            this.contextMenuImages.ColorDepth = global::System.Windows.Forms.ColorDepth.Depth8Bit;
            this.contextMenuImages.ImageSize = new global::System.Drawing.Size(16, 16);
            this.contextMenuImages.TransparentColor = global::System.Drawing.Color.Transparent;

            this.rowContextMenu.SupportedApp = global::AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.rowSendButton.Caption = "가온메시지 문자보내기";
            this.rowSendButton.ControlTag = "fb5f2d12-9d3c-41b8-a1f1-0f980b8b6bb1";
            this.rowSendButton.ImageList = this.contextMenuImages;
            this.rowSendButton.ImageTransparentColor = global::System.Drawing.Color.LightGray;
            this.rowSendButton.Style = global::AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.rowSendButton.Temporary = true;
            this.rowSendButton.UpdateCounter = 10;
            this.rowSendButton.Click += new global::AddinExpress.MSO.ADXClick_EventHandler(this.RowSendButton_Click);
            this.rowContextMenu.CommandBarName = "Row";
            this.rowContextMenu.CommandBarTag = "41e46a68-6fba-46d4-9a0c-78d6b4b016bc";
            this.rowContextMenu.Controls.Add(this.rowSendButton);
            this.rowContextMenu.SupportedApps = global::AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.rowContextMenu.Temporary = true;
            this.rowContextMenu.UpdateCounter = 10;

            this.columnContextMenu.SupportedApp = global::AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.columnSendButton.Caption = "가온메시지 문자보내기";
            this.columnSendButton.ControlTag = "fdbc345a-6622-4a52-8631-b176bda741a3";
            this.columnSendButton.ImageList = this.contextMenuImages;
            this.columnSendButton.ImageTransparentColor = global::System.Drawing.Color.LightGray;
            this.columnSendButton.Style = global::AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.columnSendButton.Temporary = true;
            this.columnSendButton.UpdateCounter = 10;
            this.columnSendButton.Click += new global::AddinExpress.MSO.ADXClick_EventHandler(this.ColumnSendButton_Click);
            this.columnContextMenu.CommandBarName = "Column";
            this.columnContextMenu.CommandBarTag = "933ab827-8021-471f-91f4-dc25c5bce6cf";
            this.columnContextMenu.Controls.Add(this.columnSendButton);
            this.columnContextMenu.SupportedApps = global::AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.columnContextMenu.Temporary = true;
            this.columnContextMenu.UpdateCounter = 7;

            this.AddinName = "Bririnor.ExcelAddIn";

            this.RegisterForAllUsers = true;
            this.SupportedApps = global::AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
        }

        private global::AddinExpress.MSO.ADXRibbonTab ribbonTab;
        private global::AddinExpress.MSO.ADXRibbonGroup messageGroup;
        private global::AddinExpress.MSO.ADXRibbonButton sendMessageButton;
        private global::AddinExpress.MSO.ADXRibbonButton removeDuplicatesButton;
        private global::AddinExpress.MSO.ADXRibbonButton addressBookButton;
        private global::AddinExpress.MSO.ADXRibbonButton homePageButton;
        private global::AddinExpress.MSO.ADXRibbonButton accountButton;
        private global::AddinExpress.MSO.ADXRibbonButton helpButton;
        private global::AddinExpress.MSO.ADXExcelAppEvents excelAppEvents;
        private global::AddinExpress.MSO.ADXContextMenu cellContextMenu;
        private global::AddinExpress.MSO.ADXCommandBarButton cellSendButton;
        private global::AddinExpress.MSO.ADXRibbonGroup navigationGroup;
        private global::AddinExpress.MSO.ADXContextMenu rowContextMenu;
        private global::AddinExpress.MSO.ADXCommandBarButton rowSendButton;
        private global::AddinExpress.MSO.ADXContextMenu columnContextMenu;
        private global::AddinExpress.MSO.ADXCommandBarButton columnSendButton;
        private global::System.Windows.Forms.ImageList contextMenuImages;
    }

    #endregion
}
