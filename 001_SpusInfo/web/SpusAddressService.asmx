<%@ WebService Language="C#" Class="SpusInfo.SpusAddressService" %>
