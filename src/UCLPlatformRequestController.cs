/*
 * Serializable data shapes: a download pairs a data string with one view record, and a views list
 * holds many such view records.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UCLDownloadResponse
{
    public string data;
    public UCLViewResponse uclViewData;
}

[Serializable]
public class UCLViewsResponse
{
    public List<UCLViewResponse> views;
}

[Serializable]
public class UCLViewResponse
{
    public string UclId;
    public string CreatorId;
    public int RatingScore;
    public long TimeStampUTC;
    public string AppVersion;
}
