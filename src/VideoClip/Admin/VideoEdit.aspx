<%@ Page Language="C#" MasterPageFile="~/layout.master" AutoEventWireup="false" Inherits="seltaTec.UI.VideoEditPage" %>
<asp:Content ContentPlaceHolderID="main" runat="server">
<portal:ModulePanel ID="pnlContainer" runat="server">
<portal:mojoPanel ID="mp1" runat="server">
<portal:CornerRounderTop ID="ctop1" runat="server" />
<h2><asp:Literal ID="ltrTitle" runat="server" /></h2>
<telerik:RadGrid ID="radGrid" runat="server" />
<portal:mojoGridView ID="gvItems" runat="server" AutoGenerateColumns="false" EnableViewState="false">
<Columns>
<asp:BoundField DataField="Name" />
<asp:BoundField DataField="Description" />
<asp:TemplateField>
<ItemTemplate>
<asp:ImageButton ID="ibtnEdit" runat="server" CommandName="EditItem" CommandArgument='<%# Eval("Guid") %>' ImageUrl="~/Data/SiteImages/edit.gif" AlternateText='<%# EditLinkText %>' CausesValidation="false" />
<asp:ImageButton ID="ibtnDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("Guid") %>' ImageUrl="~/Data/SiteImages/delete.gif" AlternateText='<%# DeleteLinkText %>' CausesValidation="false" />
</ItemTemplate>
</asp:TemplateField>
</Columns>
</portal:mojoGridView>
<div>
<portal:SiteLabel ID="lblName" runat="server" AssociatedControlID="txtName" ConfigKey="LabelName" ResourceFile="VideoResource" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="rfvName" runat="server" ControlToValidate="txtName" Display="Dynamic" ErrorMessage="*" />
</div>
<div>
<portal:SiteLabel ID="lblDescription" runat="server" AssociatedControlID="txtDescription" ConfigKey="LabelDescription" ResourceFile="VideoResource" />
<asp:TextBox ID="txtDescription" runat="server" TextMode="MultiLine" />
</div>
<div>
<portal:SiteLabel ID="lblVideoItem" runat="server" AssociatedControlID="nifVideo" ConfigKey="ItemVideoLabel" ResourceFile="VideoResource" />
<neatUpload:InputFile ID="nifVideo" runat="server" />
<neatUpload:ProgressBar ID="npbVideo" runat="server" />
<asp:Label ID="lblVideoUrlError" runat="server" />
</div>
<div id="divVideo" runat="server" visible="false"><asp:HyperLink ID="hplItem" runat="server" /></div>
<div>
<portal:SiteLabel ID="lblImageThumbnail" runat="server" AssociatedControlID="nuImageUrl" ConfigKey="ItemImageUrlLabel" ResourceFile="VideoResource" />
<neatUpload:InputFile ID="nuImageUrl" runat="server" />
<asp:Label ID="lblImageUrlError" runat="server" />
</div>
<asp:UpdatePanel ID="updImgDel" runat="server">
<ContentTemplate>
<div id="divImage" runat="server" visible="false">
<portal:SiteLabel ID="lblCurrentImage" runat="server" ConfigKey="CurrentImageLabel" ResourceFile="VideoResource" />
<asp:Image ID="imgView" runat="server" />
<asp:ImageButton ID="btnDeleteImg" runat="server" CausesValidation="false" />
</div>
</ContentTemplate>
</asp:UpdatePanel>
<div><asp:CheckBox ID="chkPublish" runat="server" /></div>
<div>
<portal:mojoButton ID="btnSave" runat="server" />
<portal:mojoButton ID="btnNew" runat="server" CausesValidation="false" />
<portal:mojoButton ID="btnDelete" runat="server" CausesValidation="false" Visible="false" />
</div>
<portal:CornerRounderBottom ID="cbottom1" runat="server" />
</portal:mojoPanel>
</portal:ModulePanel>
</asp:Content>
