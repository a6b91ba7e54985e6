<%@ WebService Language="C#" Class="SpusInfo.GetSpsInfoService" %>
