-- Tables of database TracerJobs that the Direct trace style reads and writes (Form1.SaveTracing,
-- Form1.RecordStation and the Direct branch of Form1.ElensIt).
create table TrayShape (
	TrayName nvarchar(50),
	Shape nvarchar(max),
	OrigShape nvarchar(max),
	TracedDate datetime default getdate()
);

create table TrayZData (
	TrayName nvarchar(50),
	ZData nvarchar(max),
	TracedDate datetime default getdate()
);

create table tray (
	recordnumber int,
	recordtype char(1),
	bactive bit,
	trayname nvarchar(50)
);

create table jobs (
	jobid int primary key,
	tracingsource char(1),
	frame_shape_A decimal(9,2),
	frame_shape_B decimal(9,2),
	frame_shape_ED decimal(9,2),
	frame_shape_DBL decimal(9,2)
);

create table StationLog (
	ID int identity(1,1) primary key,
	StationID nvarchar(50),
	JobID int,
	tray nvarchar(50),
	userID nvarchar(50),
	EntryDate datetime,
	RecordType char(1)
);
