<%@ Control Language="C#" AutoEventWireup="false" Inherits="seltaTec.UI.VideoModule" %>
<portal:ModulePanel ID="pnlContainer" runat="server">
<portal:mojoPanel ID="mp1" runat="server">
<portal:CornerRounderTop ID="ctop1" runat="server" />
<asp:Panel ID="pnlWrapper" runat="server" CssClass="panelwrapper video">
<portal:ModuleTitleControlCustom ID="Title1" runat="server" />
<portal:mojoPanel ID="MojoPanel1" runat="server">
<asp:Panel ID="pnlContent" runat="server" CssClass="modulecontent">
<asp:Panel ID="pnlVideo" runat="server" />
<asp:PlaceHolder ID="placeHolder" runat="server" />
</asp:Panel>
</portal:mojoPanel>
</asp:Panel>
<portal:CornerRounderBottom ID="cbottom1" runat="server" />
</portal:mojoPanel>
</portal:ModulePanel>
