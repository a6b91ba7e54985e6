<%@ WebService Language="c#" Class="UFIDA.SpusInfoCenter.SpusInfoService" %>
